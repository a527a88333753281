// Stand-in for Microsoft.Maui.ApplicationModel.MainThread: one main thread with a queue, and a
// SynchronizationContext there so that awaits come back to it.
using System.Collections.Concurrent;

namespace Microsoft.Maui.ApplicationModel
{
	public static class MainThread
	{
		static Stubs.MainLoop _loop;

		internal static Stubs.MainLoop Loop
		{
			get
			{
				lock (typeof(MainThread))
					return _loop ??= new Stubs.MainLoop();
			}
			set
			{
				lock (typeof(MainThread))
					_loop = value;
			}
		}

		public static bool IsMainThread => Loop.IsCurrent;

		public static void BeginInvokeOnMainThread(Action action)
		{
			if (IsMainThread)
				action();
			else
				Loop.Post(action);
		}

		public static Task InvokeOnMainThreadAsync(Action action) => InvokeOnMainThreadAsync(() => { action(); return true; });

		public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func)
		{
			if (IsMainThread)
				return Task.FromResult(func());
			var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
			Loop.Post(() =>
			{
				try { done.SetResult(func()); }
				catch (Exception ex) { done.SetException(ex); }
			});
			return done.Task;
		}

		public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => InvokeOnMainThreadAsync(async () => { await funcTask(); return true; });

		public static async Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) => await await InvokeOnMainThreadAsync<Task<T>>(funcTask);
	}
}

namespace Stubs
{
	/// <summary>The phone's main thread: runs what is posted to it, in order, until stopped.</summary>
	public sealed class MainLoop : SynchronizationContext
	{
		readonly BlockingCollection<Action> _queue = new();
		readonly Thread _thread;

		public MainLoop()
		{
			_thread = new Thread(Run) { IsBackground = true, Name = "main" };
			_thread.Start();
		}

		public bool IsCurrent => Thread.CurrentThread == _thread;

		/// <summary>The unhandled exceptions of posted work, as Android would crash on them.</summary>
		public List<Exception> Errors { get; } = new();

		public void Post(Action action)
		{
			if (!_queue.IsAddingCompleted)
				try { _queue.Add(action); } catch (InvalidOperationException) { }
		}

		public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

		public void Stop() => _queue.CompleteAdding();

		void Run()
		{
			SetSynchronizationContext(this);
			foreach (var action in _queue.GetConsumingEnumerable())
			{
				// Unlike Android, where an unhandled exception on the main thread ends the app,
				// the loop writes the exception to standard error and goes on with the next posted
				// action.
				try { action(); }
				catch (Exception ex)
				{
					lock (Errors)
						Errors.Add(ex);
					Console.Error.WriteLine(ex);
				}
			}
		}
	}
}
