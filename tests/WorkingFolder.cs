// Runs a test in a fresh temporary working folder, since the license folders are relative paths.
// Tests share the working folder and the console's environment, so they run one at a time.

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SOLNOTEC.Tests
{
	public abstract class WorkingFolder : IDisposable
	{
		private readonly string previous = Directory.GetCurrentDirectory();
		protected readonly string folder = Directory.CreateTempSubdirectory("solnotec").FullName;

		protected WorkingFolder()
		{
			Directory.SetCurrentDirectory(folder);
		}

		public virtual void Dispose()
		{
			Directory.SetCurrentDirectory(previous);
			Directory.Delete(folder, true);
		}

		// Waits up to five seconds for a condition that another thread makes true.
		protected static bool Eventually(Func<bool> condition)
		{
			for (int i = 0; i < 100 && !condition(); ++i)
				Thread.Sleep(50);
			return condition();
		}
	}
}
