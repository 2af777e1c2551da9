/*
 * ServerTaskMachine runs a graph of ServerTask steps one at a time, starting from the first task
 * added, so tasks must be added before Begin. Begin starts that task and, by default, hands the
 * machine to ServerTaskMachineRunner.Instance. Each Update advances the active task and, on
 * Success or Failure, follows its OnSuccess or OnFailure link. When no link follows, TaskResult
 * records the last task's outcome and the finish callback runs once.
 */
using System;
using System.Collections.Generic;

namespace MelriLor.FenbeLio.Tasks
{
	public class ServerTaskMachine
	{
		List<ServerTask> m_allTasks = new List<ServerTask>();
		ServerTask m_firstTask;
		ServerTask m_currentTask;
		Action<ServerTaskMachine> m_onFinished;

		public Result TaskResult { get; private set; }
		public Dictionary<string, object> MachineMetaData { get; private set; }
		public RequestStatus RelevantRequestStatus { get; set; }

		public void Begin(Action<ServerTaskMachine> taskMachineResult, Dictionary<string, object> machineMetaData, bool systemRun = true)
		{
			m_onFinished = taskMachineResult;
			TaskResult = Result.Undetermined;
			MachineMetaData = machineMetaData ?? new Dictionary<string, object>();

			m_firstTask.Start(this);
			m_currentTask = m_firstTask;

			if(systemRun)
			{
				ServerTaskMachineRunner.Instance.RunTaskMachine(this);
			}
		}

		public void AddServerTask(ServerTask task)
		{
			if(m_firstTask == null)
			{
				m_firstTask = task;
			}

			m_allTasks.Add(task);
		}

		public void AddServerTasks(params ServerTask[] tasks)
		{
			// An empty array leaves the start task unset.
			if(m_firstTask == null && tasks.Length > 0)
			{
				m_firstTask = tasks[0];
			}

			m_allTasks.AddRange(tasks);
		}

		public void AddLinearSuccessServerTasks(params ServerTask[] tasks)
		{
			AddServerTasks(tasks);

			// link up the current tasks
			for(int i = 0; i < tasks.Length - 1; i++)
			{
				// Only success links are set: for tasks a, b and c this links a to b and b to c,
				// so a failure in any of them ends the machine unless OnFailure is set separately.
				tasks[i].OnSuccess = tasks[i + 1];
			}
		}

		public void LinkServerTask(ServerTask source, ServerTask success, ServerTask failure = null)
		{
			source.OnSuccess = success;
			// Passing no failure task clears any existing failure link.
			source.OnFailure = failure;
		}

		public void Update()
		{
			if(m_currentTask != null)
			{
				ServerTask nextTask = null;

				// if we are running, run
				if(m_currentTask.CurrentState == ServerTask.State.Active)
				{
					// A task that reaches Success or Failure during this call is moved on in the
					// same Update; a newly started task first gets Update on the next call.
					m_currentTask.Update(this);
				}

				// if finished, move into success or failure, depending on state
				if(m_currentTask.CurrentState == ServerTask.State.Failure || m_currentTask.CurrentState == ServerTask.State.Success)
				{
					nextTask = m_currentTask.CurrentState == ServerTask.State.Failure ? m_currentTask.OnFailure : m_currentTask.OnSuccess;

					// no task follows, so the machine ends with this task's result
					if(nextTask == null)
					{
						TaskResult = m_currentTask.CurrentState == ServerTask.State.Failure ? Result.Failure : Result.Success;
					}

					m_currentTask.Finish(this);
					m_currentTask = null;
				}

				// when moving to a next task, start it
				if(nextTask != null)
				{
					m_currentTask = nextTask;
					m_currentTask.Start(this);
				}

				// m_currentTask could be null if there were no tasks to continue to.
				if(m_currentTask == null && m_onFinished != null)
				{
					m_onFinished(this);
				}
			}
		}

		public enum Result
		{
			Success,
			Failure,
			Undetermined
		}
	}
}
