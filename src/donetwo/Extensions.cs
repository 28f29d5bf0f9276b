/*
 * Adds a 64-bit FNV-1a hash over byte arrays, and a wrapper for connectable observables that
 * replays the latest value to late subscribers.
 */
using System;
using System.Reactive.Subjects;

namespace donetwo {
	public static class Extensions {
		/// <summary>
		/// Each byte is XORed in before the multiply. Unchecked lets the product wrap modulo 2^64.
		/// An empty array returns the offset unchanged.
		/// </summary>
		public static ulong HashFNV1a(this byte[] bytes, ulong fnv64Offset = 14695981039346656037UL)
		{
			unchecked {
				ulong hash = fnv64Offset;
				for(int i = 0; i < bytes.Length; i++) {
					hash = hash ^ bytes[i];
					hash *= 1099511628211;
				}
				return hash;
			}
		}

		/// <summary>
		/// Remembers the last value and hands it to each new subscriber at once, then forwards the rest.
		/// </summary>
		public static IConnectableObservable<T> SendLastOnSubscribe<T>(this IConnectableObservable<T> source)
		{
			return new SendLastConnectable<T>(source);
		}

		class SendLastConnectable<T> : IConnectableObservable<T>
		{
			IConnectableObservable<T> m_source;
			bool m_hasLast;
			T m_last;

			public SendLastConnectable(IConnectableObservable<T> source)
			{
				m_source = source;
				// This subscription is made before any outside one, so m_last tracks every value
				// once Connect runs.
				m_source.Subscribe(value => { m_last = value; m_hasLast = true; });
			}

			public IDisposable Connect()
			{
				return m_source.Connect();
			}

			public IDisposable Subscribe(IObserver<T> observer)
			{
				if(m_hasLast) {
					observer.OnNext(m_last);
				}
				return m_source.Subscribe(observer);
			}
		}
	}
}
