/*
 * Parses each path row's semicolon-separated seq into a list of note ints keyed by row id, then
 * serves that list and the row's loopPoint by difficulty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DancePathManager : CollectionSingleton<DancePathManager, DancePathManager.DancePathModel, int> {
    public class DancePathModel {
        public int id = 0;
        public int loopPoint = 0;
        public string seq = string.Empty;
    }

    protected Dictionary<int, List<int>> m_notePath = new Dictionary<int, List<int>>();

    protected override int indexerFieldID { get { return 1; } }

    public void processData() {
        for(int i = 1; i <= count; i++) {
            DancePathModel m = this[i];
            if (!m_notePath.ContainsKey(m.id)) {
                m_notePath[m.id] = new List<int>();
            }

            // Each piece must parse as an int, so "2;4;8" gives [2, 4, 8]; rows that share an id
            // add to the same list.
            string[] notes = m.seq.Split(';');
            for(int j = 0; j < notes.Length; j++) {
                m_notePath[m.id].Add(int.Parse(notes[j]));
            }
        }
    }

    public List<int> GetNotesSeq(int difficulty) {
        if (m_notePath.ContainsKey(difficulty)) {
            return m_notePath[difficulty];
        }

        return null;
    }

    public int GetLoopPonit(int difficulty) {
        if (m_notePath.ContainsKey(difficulty)) {
            // Returns 0 when no path is stored for this difficulty.
            return this[difficulty].loopPoint;
        }

        return 0;
    }
}
