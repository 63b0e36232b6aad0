// Stand-in for System.Random of Unity's Mono class library (the runtime the game's scripts were built for).
// .NET's seeded Random advances the same subtractive generator but turns its samples into bytes and
// bounded ints differently; the scripts rely on Mono's results (e.g. AbstractNetworkAction decodes its
// response header names from a seeded NextBytes). Compiled into Assembly-CSharp, where a type declared in
// source takes precedence over the framework's System.Random, as Unity's own mscorlib did.
namespace System
{
	internal class Random
	{
		private const int MBIG = int.MaxValue;
		private const int MSEED = 161803398;

		private int inext;
		private int inextp;
		private int[] seedArray = new int[56];

		public Random() : this(Environment.TickCount)
		{
		}

		public Random(int seed)
		{
			int mj = MSEED - Math.Abs(seed);
			seedArray[55] = mj;
			int mk = 1;
			for (int i = 1; i < 55; i++)
			{
				int ii = (21 * i) % 55;
				seedArray[ii] = mk;
				mk = mj - mk;
				if (mk < 0) mk += MBIG;
				mj = seedArray[ii];
			}
			for (int k = 1; k < 5; k++)
			{
				for (int i = 1; i < 56; i++)
				{
					seedArray[i] -= seedArray[1 + (i + 30) % 55];
					if (seedArray[i] < 0) seedArray[i] += MBIG;
				}
			}
			inext = 0;
			inextp = 31;
		}

		/// <summary>
		/// Sample is private here and this class has no NextDouble, unlike Mono's Random, where
		/// Sample is protected virtual and NextDouble is public.
		/// </summary>
		private double Sample()
		{
			if (++inext >= 56) inext = 1;
			if (++inextp >= 56) inextp = 1;
			int retVal = seedArray[inext] - seedArray[inextp];
			if (retVal < 0) retVal += MBIG;
			seedArray[inext] = retVal;
			return retVal * (1.0 / MBIG);
		}

		public int Next()
		{
			return (int)(Sample() * int.MaxValue);
		}

		public int Next(int maxValue)
		{
			if (maxValue < 0) throw new ArgumentOutOfRangeException("maxValue");
			return (int)(Sample() * maxValue);
		}

		public int Next(int minValue, int maxValue)
		{
			if (minValue > maxValue) throw new ArgumentOutOfRangeException("minValue");
			uint diff = (uint)(maxValue - minValue);
			if (diff <= 1) return minValue;
			return (int)((uint)(Sample() * diff) + minValue);
		}

		public void NextBytes(byte[] buffer)
		{
			for (int i = 0; i < buffer.Length; i++)
			{
				buffer[i] = (byte)(Sample() * (byte.MaxValue + 1));
			}
		}
	}
}
