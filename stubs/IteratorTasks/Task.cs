// Stands in for the IteratorTasks plug-in's Task and Task<T>, written from the calls that src/ makes.
// A Task is itself an IEnumerator: the game starts it with StartCoroutine, and each step of the coroutine steps
// the routine it wraps (what the routine yields, a WWW or a WaitForSeconds, is handed on to the player loop to wait
// on). An exception thrown by the routine ends the task and is kept in Error; when the task ends, its continuations
// (OnComplete) are called. The status enum (TaskStatus) and IProgress<T> of this plug-in stand in src/.
using System;
using System.Collections;
using System.Collections.Generic;

namespace IteratorTasks
{
	public class Task : IEnumerator
	{
		IEnumerator routine;
		List<Action<Task>> continuations = new List<Action<Task>>();

		public AggregateException Error { get; private set; }
		public CancellationTokenSource Cancellation { get; set; }
		public bool IsDone { get; private set; }
		public bool IsCanceled { get; private set; }

		protected Task() { }

		public Task(Func<IEnumerator> routine)
		{
			this.routine = routine();
		}

		protected void SetRoutine(IEnumerator routine)
		{
			this.routine = routine;
		}

		public Task OnComplete(Action<Task> continuation)
		{
			if(IsDone) continuation(this);
			else continuations.Add(continuation);
			return this;
		}

		public object Current
		{
			get { return routine == null ? null : routine.Current; }
		}

		public bool MoveNext()
		{
			if(IsDone) return false;
			if(Cancellation != null && Cancellation.IsCancellationRequested)
			{
				IsCanceled = true;
				Complete();
				return false;
			}
			bool next;
			try
			{
				next = routine != null && routine.MoveNext();
			}
			catch(Exception e)
			{
				Error = new AggregateException(e);
				next = false;
			}
			if(!next) Complete();
			return next;
		}

		public void Reset()
		{
			throw new NotSupportedException();
		}

		void Complete()
		{
			IsDone = true;
			List<Action<Task>> list = continuations;
			continuations = new List<Action<Task>>();
			foreach(Action<Task> c in list)
			{
				c(this);
			}
		}

		// every task to its end, one after another (a request already sent goes on while an earlier one is waited for)
		public static Task WhenAll(params Task[] tasks)
		{
			return new Task(() => RunAll(tasks));
		}

		static IEnumerator RunAll(Task[] tasks)
		{
			List<Exception> errors = new List<Exception>();
			foreach(Task task in tasks)
			{
				if(task == null) continue;
				yield return task;
				if(task.Error != null) errors.AddRange(task.Error.Exceptions);
			}
			if(errors.Count > 0) throw new AggregateException(errors);
		}
	}

	public class Task<T> : Task
	{
		public T Result { get; private set; }

		public Task(Func<Action<T>, IEnumerator> routine)
		{
			SetRoutine(routine(r => Result = r));
		}

		public Task<T> OnComplete(Action<Task<T>> continuation)
		{
			base.OnComplete(t => continuation(this));
			return this;
		}
	}

	public class AggregateException : Exception
	{
		List<Exception> exceptions;

		public AggregateException(params Exception[] exceptions) : this((IEnumerable<Exception>)exceptions) { }

		public AggregateException(IEnumerable<Exception> exceptions)
			: base("One or more errors occurred.")
		{
			this.exceptions = new List<Exception>(exceptions);
		}

		public IEnumerable<Exception> Exceptions
		{
			get { return exceptions; }
		}

		public override string Message
		{
			get { return exceptions.Count == 1 ? exceptions[0].Message : base.Message; }
		}

		public override string ToString()
		{
			return string.Join("\n", exceptions.ConvertAll(e => e.ToString()).ToArray());
		}
	}

	public class CancellationTokenSource
	{
		public bool IsCancellationRequested { get; private set; }

		public void Cancel()
		{
			IsCancellationRequested = true;
		}
	}
}
