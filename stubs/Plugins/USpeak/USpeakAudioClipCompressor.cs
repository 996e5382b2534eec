// Plug-in replacement (USpeak voice codec): AudioClip <-> bytes, mono, resampled to the band's rate and mu-law coded (one byte a sample).
using System;
using MoPhoGames.USpeak.Codec;
using UnityEngine;

namespace MoPhoGames.USpeak.Core
{
    public static class USpeakAudioClipCompressor
    {
        static readonly ICodec s_Codec = new MuLawCodec();

        /// <summary>Narrow band is 8 kHz, wide band 16 kHz.</summary>
        static int BandRate(BandMode mode) { return mode == BandMode.Wide ? 16000 : 8000; }

        /// <summary>
        /// Mixes the clip to mono, scales it by gain, resamples it to the band rate and codes it.
        /// samples gets the number of coded samples (the byte count).
        /// </summary>
        public static byte[] CompressAudioClip(AudioClip clip, out int samples, BandMode mode, float gain)
        {
            int channels = Math.Max(1, clip.channels);
            var raw = new float[clip.samples * channels];
            clip.GetData(raw, 0);

            int rate = BandRate(mode);
            int outCount = (int)((long)clip.samples * rate / Math.Max(1, clip.frequency));
            var pcm = new short[outCount];
            for (int i = 0; i < outCount; i++)
            {
                double src = (double)i * clip.frequency / rate;
                int a = (int)src;
                int b = Math.Min(a + 1, clip.samples - 1);
                float frac = (float)(src - a);
                float v = (Mono(raw, a, channels) * (1f - frac) + Mono(raw, b, channels) * frac) * gain;
                pcm[i] = (short)Math.Round(Mathf.Clamp(v, -1f, 1f) * short.MaxValue);
            }
            samples = outCount;
            return s_Codec.Encode(pcm);
        }

        static float Mono(float[] raw, int frame, int channels)
        {
            float sum = 0f;
            for (int c = 0; c < channels; c++) sum += raw[frame * channels + c];
            return sum / channels;
        }

        /// <summary>
        /// Decodes the bytes into a new clip at the band rate. The sample count comes from the data
        /// (callers pass 0); the same mono signal goes to every channel.
        /// </summary>
        public static AudioClip DecompressAudioClip(byte[] data, int samples, int channels, bool threeD, BandMode mode, float gain)
        {
            short[] pcm = s_Codec.Decode(data ?? new byte[0]);
            channels = Math.Max(1, channels);
            var clip = AudioClip.Create("USpeak", Math.Max(1, pcm.Length), channels, BandRate(mode), threeD, false);
            var frames = new float[Math.Max(1, pcm.Length) * channels];
            for (int i = 0; i < pcm.Length; i++)
                for (int c = 0; c < channels; c++)
                    frames[i * channels + c] = Mathf.Clamp(pcm[i] / (float)short.MaxValue * gain, -1f, 1f);
            clip.SetData(frames, 0);
            return clip;
        }
    }

    /// <summary>G.711 mu-law: each 16-bit sample as one byte, about 14-bit accuracy near zero.</summary>
    class MuLawCodec : ICodec
    {
        const int Bias = 0x84, Clip = 32635;

        public byte[] Encode(short[] data)
        {
            var bytes = new byte[data.Length];
            for (int i = 0; i < data.Length; i++) bytes[i] = EncodeSample(data[i]);
            return bytes;
        }

        public short[] Decode(byte[] data)
        {
            var pcm = new short[data.Length];
            for (int i = 0; i < data.Length; i++) pcm[i] = DecodeSample(data[i]);
            return pcm;
        }

        static byte EncodeSample(short sample)
        {
            int s = sample;
            int sign = (s >> 8) & 0x80;
            if (sign != 0) s = -s;
            if (s > Clip) s = Clip;
            s += Bias;
            int exponent = 7;
            for (int mask = 0x4000; (s & mask) == 0 && exponent > 0; mask >>= 1) exponent--;
            int mantissa = (s >> (exponent + 3)) & 0x0F;
            return (byte)~(sign | (exponent << 4) | mantissa);
        }

        static short DecodeSample(byte b)
        {
            int u = ~b & 0xFF;
            int sign = u & 0x80, exponent = (u >> 4) & 0x07, mantissa = u & 0x0F;
            int s = (((mantissa << 3) + Bias) << exponent) - Bias;
            return (short)(sign != 0 ? -s : s);
        }
    }
}
