/*
 * Auth task that passes its success to a callback after the base Finish runs.
 */
using System;
using MelriLor.FenbeLio.Tasks;

public class UserAuthTaskWithCallback : UserAuthTask
{
	public UserAuthTaskWithCallback(System.Action<bool> onFinishCallback) : base()
	{
		OnFinishCallback = onFinishCallback;
	}

	private Action<bool> OnFinishCallback { get; set; }

	public override void Finish(ServerTaskMachine runner)
	{
		// Success is read before base.Finish; a null callback is skipped.
		bool success = CurrentState == ServerTask.State.Success;

		base.Finish(runner);

		if (OnFinishCallback != null) {
			OnFinishCallback(success);
		}
	}
}
