// Stand-in for the outside MersenneTwister package (MT19937), which can't be had here.
// The mt19937ar generator of Matsumoto and Nishimura, written from the algorithm's description:
// the same seed gives the same sequence, so seeded games replay.
using System;

namespace MersenneTwister {
	public class MT19937 {
		const int N = 624;
		const int M = 397;
		const ulong MATRIX_A = 0x9908b0dfUL;
		const ulong UPPER_MASK = 0x80000000UL;
		const ulong LOWER_MASK = 0x7fffffffUL;

		readonly ulong[] mt = new ulong[N];
		int mti = N + 1;

		public void init_genrand (ulong s) {
			mt[0] = s & 0xffffffffUL;
			for (mti = 1; mti < N; mti++) {
				mt[mti] = (1812433253UL * (mt[mti - 1] ^ (mt[mti - 1] >> 30)) + (ulong)mti) & 0xffffffffUL;
			}
		}

		public void init_by_array (ulong[] key, ulong keyLength) {
			init_genrand (19650218UL);
			int i = 1, j = 0;
			int len = (int)keyLength;
			for (int k = (N > len ? N : len); k > 0; k--) {
				mt[i] = ((mt[i] ^ ((mt[i - 1] ^ (mt[i - 1] >> 30)) * 1664525UL)) + key[j] + (ulong)j) & 0xffffffffUL;
				i++; j++;
				if (i >= N) { mt[0] = mt[N - 1]; i = 1; }
				if (j >= len) j = 0;
			}
			for (int k = N - 1; k > 0; k--) {
				mt[i] = ((mt[i] ^ ((mt[i - 1] ^ (mt[i - 1] >> 30)) * 1566083941UL)) - (ulong)i) & 0xffffffffUL;
				i++;
				if (i >= N) { mt[0] = mt[N - 1]; i = 1; }
			}
			mt[0] = 0x80000000UL;
		}

		/// <summary>A number in [0, 0xffffffff].</summary>
		public ulong genrand_int32 () {
			ulong y;
			if (mti >= N) {
				if (mti == N + 1)
					init_genrand (5489UL);
				int kk;
				for (kk = 0; kk < N - M; kk++) {
					y = (mt[kk] & UPPER_MASK) | (mt[kk + 1] & LOWER_MASK);
					mt[kk] = mt[kk + M] ^ (y >> 1) ^ ((y & 1UL) * MATRIX_A);
				}
				for (; kk < N - 1; kk++) {
					y = (mt[kk] & UPPER_MASK) | (mt[kk + 1] & LOWER_MASK);
					mt[kk] = mt[kk + (M - N)] ^ (y >> 1) ^ ((y & 1UL) * MATRIX_A);
				}
				y = (mt[N - 1] & UPPER_MASK) | (mt[0] & LOWER_MASK);
				mt[N - 1] = mt[M - 1] ^ (y >> 1) ^ ((y & 1UL) * MATRIX_A);
				mti = 0;
			}
			y = mt[mti++];
			y ^= (y >> 11);
			y ^= (y << 7) & 0x9d2c5680UL;
			y ^= (y << 15) & 0xefc60000UL;
			y ^= (y >> 18);
			return y & 0xffffffffUL;
		}

		/// <summary>A number in [0, 1].</summary>
		public double genrand_real1 () {
			return genrand_int32 () * (1.0 / 4294967295.0);
		}

		/// <summary>An integer in [lo, hi], both included; lo where hi is below it.</summary>
		public int RandomRange (int lo, int hi) {
			if (hi <= lo)
				return lo;
			return lo + (int)(genrand_real1 () * ((long)hi - lo + 1) * 0.9999999999);
		}
	}
}
