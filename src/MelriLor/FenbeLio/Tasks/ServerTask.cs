/*
 * Base for a step in a ServerTaskMachine: Start marks it Active, subclasses set Success or
 * Failure, then the machine follows OnSuccess or OnFailure and Finish resets it to Inactive.
 */
namespace MelriLor.FenbeLio.Tasks
{
	public abstract class ServerTask
	{
		protected State m_currentState;

		public ServerTask OnSuccess { get; set; }
		public ServerTask OnFailure { get; set; }

		public State CurrentState
		{
			get { return m_currentState; }
			protected set { m_currentState = value; }
		}

		public virtual void Start(ServerTaskMachine runner)
		{
			m_currentState = State.Active;
		}

		public virtual void Update(ServerTaskMachine runner)
		{
		}

		public virtual void Finish(ServerTaskMachine runner)
		{
			m_currentState = State.Inactive;
		}

		public enum State
		{
			Inactive,
			Active,
			Success,
			Failure
		}
	}
}
