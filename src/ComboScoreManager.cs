/*
 * Extra score for a combo (Data/ComboScore table): a row gives the least combo and the score it
 * earns; a combo earns the score of the highest row it reaches.
 */
public class ComboScoreManager : CollectionSingleton<ComboScoreManager, ComboScoreManager.ComboScoreInformation, int>
{
    public class ComboScoreInformation
    {
        public int combo;
        public float score;
    }

    protected override int indexerFieldID
    {
        get { return 1; }
    }

    public float GetScore(int combo)
    {
        int best = -1;
        float score = 0f;
        foreach (ComboScoreInformation information in _informations.Values)
        {
            if (information.combo <= combo && information.combo > best)
            {
                best = information.combo;
                score = information.score;
            }
        }
        return score;
    }
}
