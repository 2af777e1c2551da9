/*
 * Runs queued server task machines each frame from one persistent component. Callers queue
 * machines through the lazily found or created Instance, and Update advances each machine and
 * drops those whose result is no longer Undetermined.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelriLor.FenbeLio.Tasks
{
	public class ServerTaskMachineRunner : MonoBehaviour
	{
		private static ServerTaskMachineRunner s_instance = null;
		private static Predicate<ServerTaskMachine> s_isDonePred = (ServerTaskMachine stm) =>
			stm.TaskResult != ServerTaskMachine.Result.Undetermined;

		private List<ServerTaskMachine> m_machines = new List<ServerTaskMachine>();

		public static ServerTaskMachineRunner Instance
		{
			get
			{
				if (s_instance == null)
				{
					// Reuses a runner already in the scene before creating one; DontDestroyOnLoad
					// keeps it across scene loads.
					s_instance = GameObject.FindObjectOfType<ServerTaskMachineRunner>();
					if (s_instance == null)
					{
						GameObject go = new GameObject("Server Task Machine Runner");
						s_instance = go.AddComponent<ServerTaskMachineRunner>();
					}
					GameObject.DontDestroyOnLoad(s_instance.gameObject);
				}
				return s_instance;
			}
		}

		/// <summary>
		/// Queues up a task machine to be run on the server.  It will run asynchronously without
		/// blocking the calling thread.
		/// </summary>
		/// <param name="machine">Machine.</param>
		public void RunTaskMachine(ServerTaskMachine machine)
		{
			m_machines.Add(machine);
		}

		public void Update()
		{
			bool shouldRemove = false;

			for (int i=0; i<m_machines.Count; i++)
			{
				m_machines[i].Update();
				shouldRemove |= (m_machines[i].TaskResult != ServerTaskMachine.Result.Undetermined);
			}

			// Finished machines are removed after the loop in one pass, so indexes stay valid
			// during iteration, and each finishing machine has still been updated this frame.
			if (shouldRemove)
			{
				m_machines.RemoveAll(s_isDonePred);
			}
		}
	}
}
