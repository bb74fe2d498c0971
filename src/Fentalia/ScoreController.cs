/*
 * Spawns a score popup at the average position of the matched cells and chooses what it shows. A
 * match holding a key part shows a key or a fragment and fires the key events in DeskEvents. Any
 * other match shows a combo tier chosen from the match type and the streak, then fires the event
 * for its match type. Both paths return the matched tile count, not a score.
 */
using UnityEngine;

namespace Fentalia
{
    public class ScoreController : MonoBehaviour
    {
        public GameObject ScorePrefab;
        public RectTransform ScoreCanvas;

        public float LeftAligmentBoundary;
        public float RightAligmentBoundary;

        public int ShowScoreForMatchedTiles(Cell[] cells, Matching.Matcher matcher, int matchesStreak)
        {
            int tilesCount = matcher.IndicesCount;
            Vector3 averagePosition = GetAveragePositionOfMatchedTiles(cells, matcher);
            Score score = Score.New(ScorePrefab, ScoreCanvas, averagePosition, tilesCount);

            // Key-part matches return early, so they never fire a Matches event or show a combo
            // tier.
            if (matcher.HasKeyPart)
            {
                var keyPartInfo = SceneSingleton<GameScene>.Instance.LevelController.CurrentLevel.GetExpectedKeyPartInfo();
                if (keyPartInfo.IsLastPart)
                {
                    if (keyPartInfo.IsLastKey)
                        SceneSingleton<GameScene>.Instance.DeskEvents.LevelOpened.Invoke();
                    else
                        SceneSingleton<GameScene>.Instance.DeskEvents.KeyCollected.Invoke();

                    score.ShowKey();
                }
                else
                {
                    SceneSingleton<GameScene>.Instance.DeskEvents.KeyPieceCollected.Invoke();
                    score.ShowFragment();
                }

                return tilesCount;
            }

            // The highest tier reached by either the match type or the streak wins. A Three match
            // on a streak of 3 shows Combo2, and a Combo match shows Combo3 at any streak.
            if (matcher.CommonMatchType == MatchType.Combo || matchesStreak >= 4)
                score.ShowCombo3();
            else if (matcher.CommonMatchType == MatchType.Five || matchesStreak >= 3)
                score.ShowCombo2();
            else if (matcher.CommonMatchType == MatchType.Four || matchesStreak >= 2)
                score.ShowCombo1();
            else
                score.ShowScore();

            SceneSingleton<GameScene>.Instance.DeskEvents.Matches[(int) matcher.CommonMatchType].Invoke();
            return tilesCount;
        }

        private Vector3 GetAveragePositionOfMatchedTiles(Cell[] cells, Matching.Matcher matcher)
        {
            float sumX = 0;
            float sumY = 0;

            //  обсчет усредненной позиции затронутых тайлов
            for (int i = 0; i < matcher.IndicesCount; i++)
            {
                int index = matcher.Indices[i];
                Cell cell = cells[index];

                Vector3 p = cell.transform.position;

                sumX += p.x;
                sumY += p.y;
            }

            // z comes from the first cell of the whole array, not from a matched cell; only x and
            // y are averaged.
            return new Vector3(sumX/matcher.IndicesCount, sumY/matcher.IndicesCount, cells[0].transform.position.z);
        }
    }
}
