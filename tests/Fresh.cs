// Runs a test's body in a fresh copy of the game, as a new process would: the game keeps static
// state (singletons, storage) that it never resets, so each body gets its own load context with
// new copies of Game, Stubs, Player and these tests.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public static class Fresh
	{
		static readonly string[] s_own = { "Game", "Stubs", "Player", "Tests" };

		class Context : AssemblyLoadContext
		{
			public Context() : base("fresh game", true) { }
			protected override Assembly Load(AssemblyName name)
			{
				if (Array.IndexOf(s_own, name.Name) < 0) return null;
				return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
			}
		}

		/// <summary>A loopback port nothing listens on (until a test's server takes it).</summary>
		public static int FreePort()
		{
			var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			listener.Start();
			int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>A new empty data folder.</summary>
		public static string NewDataFolder()
		{
			var dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>Runs body in a fresh game; what the lambda captures (strings, numbers) is copied over, and its numbers back.</summary>
		public static void Run(Action body)
		{
			var ctx = new Context();
			var asm = ctx.LoadFromAssemblyName(new AssemblyName("Tests"));
			var method = asm.ManifestModule.ResolveMethod(body.Method.MetadataToken);
			object target = null;
			if (body.Target != null)
			{
				var type = asm.GetType(body.Target.GetType().FullName, true);
				var singleton = type.GetField("<>9", BindingFlags.Static | BindingFlags.Public);
				target = singleton != null ? singleton.GetValue(null) : Activator.CreateInstance(type);
				foreach (var f in body.Target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					var v = f.GetValue(body.Target);
					if (v == null || v is string || v.GetType().IsPrimitive) type.GetField(f.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, v);
				}
			}
			try { method.Invoke(target, null); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
			finally
			{
				if (target != null)
					foreach (var f in body.Target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
						if (f.FieldType.IsPrimitive) f.SetValue(body.Target, target.GetType().GetField(f.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target));
				ctx.Unload();
			}
		}
	}
}
