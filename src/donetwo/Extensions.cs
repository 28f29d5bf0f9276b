namespace donetwo {
	public static class Extensions {
		public static ulong HashFNV1a(this byte[] bytes, ulong fnv64Offset = 14695981039346656037UL)
		{
			// Multiply wraps modulo 2^64; empty input returns the offset unchanged.
			unchecked {
				ulong hash = fnv64Offset;
				for(int i = 0; i < bytes.Length; i++) {
					hash = hash ^ bytes[i];
					hash *= 1099511628211;
				}
				return hash;
			}
		}
	}
}
