/*
 * Plays a cycling list of sound ids through the platform media interface, keeping plays at least
 * MinInterval apart. Play takes the next id and either plays it or queues it if too soon; Update
 * later drains that queue, with both sharing time_last_played.
 */
namespace com.alremex.jbj {

    public class SequencedAudioPlayer {



        private System.Collections.Generic.List<int> sequence;


        private System.Collections.Generic.List<int> to_play;

        private int index;

        private System.DateTime time_last_played;

        private float volume;

        private bool randomize;

        public SequencedAudioPlayer() {
            sequence = new System.Collections.Generic.List<int>();
            to_play = new System.Collections.Generic.List<int>();

            MinInterval = System.TimeSpan.FromMilliseconds(100);
            // MinValue makes the first Play fire at once, since the elapsed time exceeds any
            // interval.
            time_last_played = System.DateTime.MinValue;
            Volume = JBJGame.SFX_VOLUME_GENERIC;


        }


        /// <summary>
        /// Needs at least one Add first; on an empty sequence the indexer throws.
        /// </summary>
        public void Play() {
            if ((System.DateTime.Now - time_last_played) >= MinInterval) {
                com.alremex.meat.MEAT.Platform.MediaInterface.Play(sequence[index], 1, Volume);
                time_last_played = System.DateTime.Now;
            } else {
                to_play.Add(sequence[index]);
            }

            // The index advances even when the sound is only queued; with three sounds it runs 0,
            // 1, 2, 0.
            ++index;
            if (index == sequence.Count) {
                index = 0;
            }

        }

        /// <summary>
        /// Call regularly: at most one queued sound is released per call, oldest first.
        /// </summary>
        public void Update() {
            if (to_play.Count > 0 && (System.DateTime.Now - time_last_played) >= MinInterval) {
                com.alremex.meat.MEAT.Platform.MediaInterface.Play(to_play[0], 1, Volume);
                to_play.RemoveAt(0);
                time_last_played = System.DateTime.Now;
            }
        }

        private void RandomizeSequence() {

            for (int i = 0; i < sequence.Count; ++i) {
                int temp = sequence[i];
                int other = com.alremex.meat.Movie.randRange(sequence.Count);
                sequence[i] = sequence[other];
                sequence[other] = temp;
            }

        }

        public void Reset() {
            index = 0;

            if (Randomize) { RandomizeSequence(); }

        }

        public void Add(int i) {
            sequence.Add(i);
        }


        public float Volume { get; set; }
        public System.TimeSpan MinInterval { get; set; }

        public bool Randomize {
            get {
                return randomize;
            }
            set {
                randomize = value;

                // Enabling reshuffles and restarts at position zero; disabling leaves order and
                // index unchanged.
                if (randomize) {
                    Reset();
                }
            }
        }

    }

}
