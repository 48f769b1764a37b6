using System;


namespace MersenneTwister {
    /// <summary>
    /// Every number drawn depends only on Seed, so assigning the same seed again replays the same
    /// sequence.
    /// </summary>
    public class CraftyRandom {
        MT19937 mersenneTwister;

        private ulong _seed;

        /// <summary>
        /// Initializes a new instance of the <see cref="CraftyRandom"/> class, with a random seed.
        /// </summary>
        public CraftyRandom () {
            mersenneTwister = new MT19937 ();

            var rng = new Random ();
            // This assignment goes through the Seed setter, which also initialises the generator
            // state.
            Seed = (ulong)Math.Floor (rng.NextDouble () * ulong.MaxValue);
        }

        /// <summary>
        /// Returns a random double between 0 and 1.
        /// </summary>
        public double NextDouble () {
            return mersenneTwister.genrand_real1 ();
        }

        /// <summary>
        /// Returns a random integer.
        /// </summary>
        public int Next () {
            return (int)mersenneTwister.genrand_int32 ();
        }

        /// <summary>
        /// Returns a random integer in the range [0, max).
        /// </summary>
        public int Next (int max) {
            return mersenneTwister.RandomRange (0, max - 1);
        }

        /// <summary>
        /// Returns a random integer in the range [min, max).
        /// </summary>
        public int Next (int min, int max) {
            return mersenneTwister.RandomRange (min, max - 1);
        }

        /// <summary>
        /// Explicitly sets the seed to the provided value.
        /// </summary>
        public ulong Seed {
            get {
                return _seed;
            }
            set {
                // The seed is stored before reinitialising so the getter returns the value the
                // state was built from.
                this._seed = value;
                mersenneTwister.init_by_array (new ulong[] {
                    _seed
                }, 1);
            }
        }
    }
}
