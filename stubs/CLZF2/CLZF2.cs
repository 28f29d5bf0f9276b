// Stand-in for CLZF2: LZF compression of raw byte blocks (liblzf stream format, no header).
using System;

public static class CLZF2
{
	const int HLog = 14, MaxLit = 32, MaxOff = 1 << 13, MaxRef = (1 << 8) + (1 << 3);

	public static byte[] Compress(byte[] input)
	{
		int len = input.Length;
		var output = new byte[len + len / MaxLit + 16];
		var htab = new int[1 << HLog];
		int ip = 0, op = 0, lit = 0;
		while(ip < len) {
			int matchLen = 0, off = 0;
			if(ip + 2 < len) {
				int h = Hash(input, ip);
				int r = htab[h] - 1;
				htab[h] = ip + 1;
				off = ip - r - 1;
				if(r >= 0 && off < MaxOff && input[r] == input[ip] && input[r + 1] == input[ip + 1] && input[r + 2] == input[ip + 2]) {
					int max = Math.Min(len - ip, MaxRef);
					matchLen = 3;
					while(matchLen < max && input[r + matchLen] == input[ip + matchLen]) matchLen++;
				}
			}
			if(matchLen == 0) {
				ip++;
				if(++lit == MaxLit) { op = FlushLiterals(input, ip - lit, lit, output, op); lit = 0; }
				continue;
			}
			op = FlushLiterals(input, ip - lit, lit, output, op);
			lit = 0;
			int l = matchLen - 2;
			if(l < 7) output[op++] = (byte)((l << 5) | (off >> 8));
			else { output[op++] = (byte)((7 << 5) | (off >> 8)); output[op++] = (byte)(l - 7); }
			output[op++] = (byte)off;
			for(int i = ip + 1; i < ip + matchLen && i + 2 < len; i++) htab[Hash(input, i)] = i + 1;
			ip += matchLen;
		}
		op = FlushLiterals(input, ip - lit, lit, output, op);
		Array.Resize(ref output, op);
		return output;
	}

	static int Hash(byte[] b, int i)
	{
		int v = (b[i] << 16) | (b[i + 1] << 8) | b[i + 2];
		return ((v >> (24 - HLog)) - v * 5) & ((1 << HLog) - 1);
	}

	static int FlushLiterals(byte[] input, int start, int count, byte[] output, int op)
	{
		if(count == 0) return op;
		output[op++] = (byte)(count - 1);
		Buffer.BlockCopy(input, start, output, op, count);
		return op + count;
	}

	public static byte[] Decompress(byte[] input)
	{
		var output = new byte[Math.Max(16, input.Length * 2)];
		int ip = 0, op = 0;
		while(ip < input.Length) {
			int ctrl = input[ip++];
			if(ctrl < 32) {
				int n = ctrl + 1;
				if(ip + n > input.Length) throw new FormatException("LZF literal run past end of input");
				Ensure(ref output, op + n);
				Buffer.BlockCopy(input, ip, output, op, n);
				ip += n;
				op += n;
			} else {
				int n = ctrl >> 5;
				if(n == 7) n += input[ip++];
				int r = op - ((ctrl & 0x1f) << 8) - input[ip++] - 1;
				if(r < 0) throw new FormatException("LZF back reference before start of output");
				n += 2;
				Ensure(ref output, op + n);
				for(int i = 0; i < n; i++) output[op++] = output[r++];
			}
		}
		Array.Resize(ref output, op);
		return output;
	}

	static void Ensure(ref byte[] buf, int size)
	{
		if(size > buf.Length) Array.Resize(ref buf, Math.Max(size, buf.Length * 2));
	}
}
