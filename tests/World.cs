using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test begins with a fresh engine world, a fresh saved-data folder and, where it reads what
/// the game prints, its own capture of standard output.
/// </summary>
public abstract class World : IDisposable
{
	private readonly StringWriter _output = new StringWriter();
	private readonly TextWriter _stdout = Console.Out;

	protected World()
	{
		Host.DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Host.Reset();
		Console.SetOut(_output);
	}

	protected string Output { get { return _output.ToString(); } }

	protected void ClearOutput() { _output.GetStringBuilder().Clear(); }

	public virtual void Dispose() { Console.SetOut(_stdout); }
}
