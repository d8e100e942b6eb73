using System;
using System.Threading;

/// <summary>
/// The shared random numbers and the thread wrapper that the search uses.
/// </summary>
public class SupportClass
{
	public static System.Random Random = new System.Random();

	public class ThreadClass
	{
		private System.Threading.Thread threadField;

		public ThreadClass(ThreadStart start)
		{
			threadField = new System.Threading.Thread(start);
		}

		public ThreadPriority Priority
		{
			get { return threadField.Priority; }
			set { threadField.Priority = value; }
		}

		public bool IsAlive
		{
			get { return threadField.IsAlive; }
		}

		public void Start()
		{
			threadField.Start();
		}

		public void Abort()
		{
			threadField.Abort();
		}

		public void Join()
		{
			threadField.Join();
		}
	}
}
