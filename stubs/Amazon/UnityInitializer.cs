// Stand-in for the AWS SDK for Unity: UnityInitializer, the component the SDK needs in the scene.
using UnityEngine;

namespace Amazon
{
	public class UnityInitializer : MonoBehaviour
	{
		private static UnityInitializer s_instance;

		/// <summary>
		/// The first initializer that woke; null (as Unity compares it) before any has, or once it
		/// is destroyed.
		/// </summary>
		public static UnityInitializer Instance { get { return s_instance; } }

		private void Awake()
		{
			if (s_instance == null)
				s_instance = this;
		}
	}
}
