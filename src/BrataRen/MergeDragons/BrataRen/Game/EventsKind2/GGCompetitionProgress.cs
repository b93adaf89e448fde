/*
 * Holds a single score value for competition progress.
 */
namespace BrataRen.MergeDragons.BrataRen.Game.EventsKind2 {

    public class GGCompetitionProgress {

        public long score;

        public GGCompetitionProgress(long score) {

            this.score = score;
        }
    }
}
