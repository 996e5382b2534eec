// Game-server stand-in: the update server's downloads built from the data folder: the asset zip (asset bundles
// Data/<name>.unity3d, each a zip holding one asset, and the silent placeholder clips Music/<song>.unity3d and
// SoundEffect/<name>.unity3d, since no music is shipped), the config zip (GameConfigZipN.zip, one <Name>.bytes a table) and
// the tables' packed form that BytesReader reads (i32 rows, i32 columns, a type byte a column, then the rows).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;

namespace GameServer
{
    public static class DataPack
    {
        // BytesReader.TitleType order.
        static readonly string[] Types = { "string", "int8", "uint8", "int16", "uint16", "int32", "uint32", "float" };
        static readonly DateTime Stamp = new DateTime(2000, 1, 1);   // fixed, so a zip's length is the same every time

        public static string AssetZipName(Settings s) { return "assets_" + s["asset-version"] + ".zip"; }

        /// <summary>data file name -> bundle name, from the "bundles" setting.</summary>
        static Dictionary<string, string> Bundles(Settings s)
        {
            var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string b in s.List("bundles"))
            {
                string[] f = b.Split(':');
                d[f[0].Trim()] = f[1].Trim();
            }
            return d;
        }

        static IEnumerable<string> DataFiles(Settings s)
        {
            return Directory.GetFiles(s.DataDir).Where(f => f.EndsWith(".tsv") || f.EndsWith(".txt")).OrderBy(f => f, StringComparer.Ordinal);
        }

        /// <summary>A .tsv file in packed form, a .txt file as it is.</summary>
        static byte[] Content(string path, out string ext)
        {
            if (path.EndsWith(".txt")) { ext = ".txt"; return File.ReadAllBytes(path); }
            ext = ".bytes";
            return PackTable(File.ReadAllLines(path, Encoding.UTF8));
        }

        /// <summary>Packs a table whose first line names the columns "name:type" and whose rows are tab-separated.</summary>
        public static byte[] PackTable(string[] lines)
        {
            string[] head = lines[0].Split('\t');
            byte[] types = head.Select(h =>
            {
                int t = Array.IndexOf(Types, h.Substring(h.IndexOf(':') + 1).Trim());
                if (t < 0) throw new InvalidDataException("unknown column type in " + h);
                return (byte)t;
            }).ToArray();
            var rows = lines.Skip(1).Where(l => l.Trim().Length > 0).ToList();
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(rows.Count);
            w.Write(types.Length);
            w.Write(types);
            foreach (string row in rows)
            {
                string[] cells = row.Split('\t');
                for (int c = 0; c < types.Length; c++)
                {
                    string v = c < cells.Length ? cells[c] : "";
                    bool empty = v.Trim().Length == 0;
                    switch (types[c])
                    {
                        case 0: byte[] b = Encoding.UTF8.GetBytes(v); w.Write(b.Length); w.Write(b); break;
                        case 1: w.Write(empty ? (sbyte)0 : sbyte.Parse(v, CultureInfo.InvariantCulture)); break;
                        case 2: w.Write(empty ? (byte)0 : byte.Parse(v, CultureInfo.InvariantCulture)); break;
                        case 3: w.Write(empty ? (short)0 : short.Parse(v, CultureInfo.InvariantCulture)); break;
                        case 4: w.Write(empty ? (ushort)0 : ushort.Parse(v, CultureInfo.InvariantCulture)); break;
                        case 5: w.Write(empty ? 0 : int.Parse(v, CultureInfo.InvariantCulture)); break;
                        case 6: w.Write(empty ? 0u : uint.Parse(v, CultureInfo.InvariantCulture)); break;
                        case 7: w.Write(empty ? 0f : float.Parse(v, CultureInfo.InvariantCulture)); break;
                    }
                }
            }
            return ms.ToArray();
        }

        static byte[] Zip(IEnumerable<KeyValuePair<string, byte[]>> entries)
        {
            var ms = new MemoryStream();
            using (var zip = new ZipOutputStream(ms) { UseZip64 = UseZip64.Off, IsStreamOwner = false })
            {
                foreach (var e in entries)
                {
                    zip.PutNextEntry(new ZipEntry(e.Key) { DateTime = Stamp, Size = e.Value.Length });
                    zip.Write(e.Value, 0, e.Value.Length);
                    zip.CloseEntry();
                }
            }
            return ms.ToArray();
        }

        // The sound effects the code loads from SoundEffect/ (PromptDlg, StateStatis), two seconds each.
        static readonly string[] SoundEffects = { "arenagot", "you win ", "you lose" };

        /// <summary>Placeholder clips: each song of Music.tsv (its name, endTime seconds long) and each sound effect, as
        /// "<folder>/<name>" -> seconds.</summary>
        static Dictionary<string, int> Clips(Settings s)
        {
            var clips = new Dictionary<string, int>();
            string[] lines = File.ReadAllLines(Path.Combine(s.DataDir, "Music.tsv"), Encoding.UTF8);
            var head = lines[0].Split('\t').Select(h => h.Split(':')[0]).ToList();
            foreach (string row in lines.Skip(1).Where(l => l.Trim().Length > 0))
            {
                string[] cells = row.Split('\t');
                clips["Music/" + cells[head.IndexOf("name")]] = s.Int("song-seconds") > 0 ? s.Int("song-seconds")
                    : int.Parse(cells[head.IndexOf("endTime")], CultureInfo.InvariantCulture);
            }
            foreach (string effect in SoundEffects) clips["SoundEffect/" + effect] = 2;
            return clips;
        }

        /// <summary>A silent MP3: MPEG-1 layer III frames (32 kbit/s, 44.1 kHz, mono) whose side info and data are all zero.</summary>
        static byte[] SilentMp3(int seconds)
        {
            const int frame = 104;   // 144 * 32000 / 44100 bytes; 4000 bytes a second
            var b = new byte[(seconds * 4000 + frame - 1) / frame * frame];
            for (int i = 0; i < b.Length; i += frame) { b[i] = 0xFF; b[i + 1] = 0xFB; b[i + 2] = 0x10; b[i + 3] = 0xC4; }
            return b;
        }

        /// <summary>The asset zip VersionUpdate unpacks into its asset root: Data/<bundle>.unity3d entries and the
        /// placeholder clips' bundles.</summary>
        public static byte[] AssetZip(Settings s)
        {
            var bundles = Bundles(s);
            var entries = new List<KeyValuePair<string, byte[]>>();
            foreach (string f in DataFiles(s))
            {
                string bundle;
                if (!bundles.TryGetValue(Path.GetFileName(f), out bundle)) continue;
                string ext;
                byte[] data = Content(f, out ext);
                byte[] bundleZip = Zip(new[] { new KeyValuePair<string, byte[]>(bundle + ext, data) });
                entries.Add(new KeyValuePair<string, byte[]>("Data/" + bundle + ".unity3d", bundleZip));
            }
            foreach (var clip in Clips(s))
            {
                byte[] bundleZip = Zip(new[] { new KeyValuePair<string, byte[]>(Path.GetFileName(clip.Key) + ".mp3", SilentMp3(clip.Value)) });
                entries.Add(new KeyValuePair<string, byte[]>(clip.Key + ".unity3d", bundleZip));
            }
            return Zip(entries);
        }

        /// <summary>The config zip: every data file that is not a bundle, as <Name>.bytes (tables packed).</summary>
        public static byte[] ConfigZip(Settings s)
        {
            var bundles = Bundles(s);
            var entries = new List<KeyValuePair<string, byte[]>>();
            foreach (string f in DataFiles(s))
            {
                if (bundles.ContainsKey(Path.GetFileName(f))) continue;
                string ext;
                byte[] data = Content(f, out ext);
                entries.Add(new KeyValuePair<string, byte[]>(Path.GetFileNameWithoutExtension(f) + ".bytes", data));
            }
            return Zip(entries);
        }

        /// <summary>The asset zip's entries under the asset folder, one a line (the fileInfo.txt form MoveFile reads).</summary>
        public static string FileInfo(Settings s)
        {
            var sb = new StringBuilder();
            foreach (string b in Bundles(s).Values) sb.Append("ttxw/Data/").Append(b).Append(".unity3d\n");
            foreach (string clip in Clips(s).Keys) sb.Append("ttxw/").Append(clip).Append(".unity3d\n");
            return sb.ToString();
        }
    }
}
