// Stand-in for UniRx: the few Observable/Disposable members the level loader uses, forwarded to System.Reactive (synchronous delivery).
using System;
using System.Reactive.Subjects;

namespace UniRx
{
	public static class Observable
	{
		public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
		{
			return System.Reactive.Linq.Observable.Create(subscribe);
		}

		public static IConnectableObservable<T> Publish<T>(this IObservable<T> source)
		{
			return System.Reactive.Linq.Observable.Publish(source);
		}

		public static IObservable<T> RefCount<T>(this IConnectableObservable<T> source)
		{
			return System.Reactive.Linq.Observable.RefCount(source);
		}
	}

	public static class Disposable
	{
		public static IDisposable Create(Action dispose)
		{
			return System.Reactive.Disposables.Disposable.Create(dispose);
		}
	}

	/// <summary>
	/// Unlike UniRx's CompositeDisposable, this one cannot Add or Remove items after construction.
	/// </summary>
	public sealed class CompositeDisposable : IDisposable
	{
		readonly System.Reactive.Disposables.CompositeDisposable m_inner;

		public CompositeDisposable(params IDisposable[] disposables)
		{
			m_inner = new System.Reactive.Disposables.CompositeDisposable(disposables);
		}

		public void Dispose() { m_inner.Dispose(); }
	}
}
