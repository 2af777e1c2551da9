/*
 * Checks that KeyValueStorage survives restarts: each test writes in one Fresh.Run and reads in a
 * later run on the same data folder, so only what reached the journal file is seen. Values are
 * written through SetValue, SetList and SetDictionary, saved with Flush or an application pause,
 * and read back through TryGetValue, TryGetKeyValue, GetValue and Contains. JournalPath names the
 * journal file that two tests truncate or measure directly.
 */
using System;
using System.IO;
using System.Linq;
using MelriLor.Core.Storage;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class StorageTests
	{
		/// <summary>
		/// Built on each read from persistentDataPath, so it is used only after Engine.Start has
		/// begun the run on its data folder.
		/// </summary>
		static string JournalPath { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "KeyValueStorage.journal"); } }

		[Fact]
		public void ValuesOfEachKindAreReadBackAfterARestart()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				Player.Scenes.Start(dir);
				Engine.Run(1);
				KeyValueStorage.SetValue("b", true);
				KeyValueStorage.SetValue("i", 7);
				KeyValueStorage.SetValue("l", 1L << 40);
				KeyValueStorage.SetValue("d", 2.5);
				KeyValueStorage.SetValue("s", "text");
				KeyValueStorage.SetValue("t", new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc));
				// The list and dictionary returned by SetList and SetDictionary write through: Add
				// and the indexer change the stored values, so the reload sees 1, "two", 3.0 and
				// both keys.
				KeyValueStorage.SetList("list", new Value[] { 1, "two" }).Add(3.0);
				KeyValueStorage.SetDictionary("dict", "k", 5)["k2"] = "v";
				KeyValueStorage.Flush();
			});
			Fresh.Run(() =>
			{
				Player.Scenes.Start(dir);
				Engine.Run(1);
				bool b; int i; long l; double d; string s; DateTime t;
				Assert.True(KeyValueStorage.TryGetValue("b", out b) && b);
				Assert.True(KeyValueStorage.TryGetValue("i", out i) && i == 7);
				Assert.True(KeyValueStorage.TryGetValue("l", out l) && l == 1L << 40);
				Assert.True(KeyValueStorage.TryGetValue("d", out d) && d == 2.5);
				Assert.True(KeyValueStorage.TryGetValue("s", out s) && s == "text");
				Assert.True(KeyValueStorage.TryGetValue("t", out t) && t == new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc));
				ListValue list;
				Assert.True(KeyValueStorage.TryGetKeyValue("list", out list));
				// Each element's Data keeps its written type: 1 must come back as an int and 3.0
				// as a double, since the object array is compared with Equals on boxed values.
				Assert.Equal(new object[] { 1, "two", 3.0 }, list.Select(v => v.Data));
				DictionaryValue dict;
				Assert.True(KeyValueStorage.TryGetKeyValue("dict", out dict));
				Assert.Equal(5, dict.Get<int>("k"));
				Assert.Equal("v", dict.Get<string>("k2"));
			});
		}

		/// <summary>A write cut short by a crash loses only that command, and later writes still load.</summary>
		[Fact]
		public void AJournalCutShortKeepsWhatCameBefore()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				Engine.Start(dir);
				KeyValueStorage.SetValue("a", 1);
				KeyValueStorage.Flush();
				KeyValueStorage.SetValue("b", "cut");
				KeyValueStorage.Flush();
				// Cutting the last two bytes damages only the last record, the one for b; the next
				// start must still load a and go on accepting writes.
				using (var file = new FileStream(JournalPath, FileMode.Open)) file.SetLength(file.Length - 2);
			});
			Fresh.Run(() =>
			{
				Engine.Start(dir);
				Assert.Equal(1, (int)KeyValueStorage.GetValue("a", 0));
				Assert.False(KeyValueStorage.Contains("b"));
				// A write made after loading the damaged journal must be read by the third run
				// alongside a.
				KeyValueStorage.SetValue("c", 3);
				KeyValueStorage.Flush();
			});
			Fresh.Run(() =>
			{
				Engine.Start(dir);
				Assert.Equal(1, (int)KeyValueStorage.GetValue("a", 0));
				Assert.Equal(3, (int)KeyValueStorage.GetValue("c", 0));
			});
		}

		/// <summary>Pausing the app saves what was not flushed and compacts the journal to the last values.</summary>
		[Fact]
		public void PauseSavesAndCompactsToTheLastValues()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				Engine.Start(dir);
				// A hundred writes to n make a hundred changes, yet after the pause the file must
				// be under 200 bytes, while the reload still finds the last value, 99.
				for (int i = 0; i < 100; i++) KeyValueStorage.SetValue("n", i);
				var list = KeyValueStorage.SetList("list", new Value[] { 1, 2, 3 });
				list.RemoveAt(0);
				// Traced: 1,2,3 becomes 2,3 after RemoveAt(0), then x,2,3 after Insert, the order
				// checked after the reload.
				list.Insert(0, "x");
				KeyValueStorage.SetDictionary("dict", "k", 1).Remove("k");
				// No Flush is called, so the pause message alone must save these writes.
				Engine.SendApplicationMessage("OnApplicationPause", true);
				Assert.True(new FileInfo(JournalPath).Length < 200);
			});
			Fresh.Run(() =>
			{
				Engine.Start(dir);
				Assert.Equal(99, (int)KeyValueStorage.GetValue("n", 0));
				ListValue list;
				Assert.True(KeyValueStorage.TryGetKeyValue("list", out list));
				Assert.Equal(new object[] { "x", 2, 3 }, list.Select(v => v.Data));
				DictionaryValue dict;
				Assert.True(KeyValueStorage.TryGetKeyValue("dict", out dict));
				Assert.Empty(dict);
			});
		}
	}
}
