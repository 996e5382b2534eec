/*
 * Turns dance rows into note patterns grouped by level and deals them out at random without
 * repeats. processData decodes each row's pasKey into m_notePas. prepareNotes copies every group
 * into the working pool m_usedPas. GetNoteByLevel draws one pattern and removes it, refilling the
 * pool when that level runs dry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DanceListManager : CollectionSingleton<DanceListManager, DanceListManager.DanceListModel, int> {
    public class DanceListModel {
        public int id = 0;
        public int pasLvl = 0;
        public string pasName = string.Empty;
        public string pasKey = string.Empty;
    }

    public class Pas {
        public int pasLvl;
        public string pasName;
        public int[] notes;
    }

    protected Dictionary<int, List<Pas>> m_notePas = new Dictionary<int, List<Pas>>();
    protected Dictionary<int, List<Pas>> m_usedPas = new Dictionary<int, List<Pas>>();

    protected override int indexerFieldID { get { return 0; } }

    public void processData() {
        for(int i = 1; i <= count; i++) {
            DanceListModel m = this[i];
            if (!m_notePas.ContainsKey(m.pasLvl)) {
                m_notePas[m.pasLvl] = new List<Pas>();
            }

            Pas pas = new Pas();
            pas.pasLvl = m.pasLvl;
            pas.pasName = m.pasName;
            // The pattern length is the absolute level, so a negative pasLvl still gives that many
            // notes; pasKey must be at least that long.
            pas.notes = new int[Math.Abs(pas.pasLvl)];
            char[] notes = m.pasKey.ToCharArray();

            for (int j = 0; j < Math.Abs(pas.pasLvl); j++) {
                // Key digits 2, 4 and 8 map to Down, Left and Up; any other character leaves that
                // note at 0.
                switch (notes[j]) {
                case '2':
                    pas.notes[j] = (int)Dance.NoteType.Down;
                    break;
                case '4':
                    pas.notes[j] = (int)Dance.NoteType.Left;
                    break;
                case '8':
                    pas.notes[j] = (int)Dance.NoteType.Up;
                    break;
                }
            }

            m_notePas[m.pasLvl].Add(pas);
        }
    }

    public void prepareNotes() {
        m_usedPas.Clear();
        foreach (KeyValuePair<int, List<Pas>> noteKV in m_notePas) {
            if (!m_usedPas.ContainsKey(noteKV.Key)) {
                m_usedPas[noteKV.Key] = new List<Pas>();
            }

            foreach (Pas pas in noteKV.Value) {
                m_usedPas[noteKV.Key].Add(pas);
            }
        }
    }

    public Pas GetNoteByLevel(int lvl) {
        // Returns null for a level with no group, including before prepareNotes has filled
        // m_usedPas. An emptied group is refilled from m_notePas, so patterns repeat only after
        // every one of that level has been drawn.
        if (m_usedPas.ContainsKey(lvl)) {
            List<Pas> notes = m_usedPas[lvl];
            if (notes.Count == 0) {
                prepareNotes();
                notes = m_usedPas[lvl];
            }

            int index = UnityEngine.Random.Range(0, notes.Count);
            Pas pas = notes[index];
            notes.RemoveAt(index);
            return pas;
        }

        return null;
    }
}
