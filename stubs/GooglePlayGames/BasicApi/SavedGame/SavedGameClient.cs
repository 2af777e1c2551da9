// Stand-in for Google Play Games for Unity: the saved games client that PlayGamesPlatform.SavedGame
// hands out. Each saved game is a file in PlayGamesPlatform's cloud folder holding its data and
// metadata. An open remembers the version it read; a commit onto a version that another device has
// written since is kept beside it as the unmerged version, and the next open hands both to the
// conflict callback until one is chosen. Every callback runs before the call returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi.SavedGame
{
	internal class SavedGameClient : ISavedGameClient
	{
		/// <summary>A saved game's file: the current version and, in conflict, the unmerged one.</summary>
		private class Record
		{
			public int Version { get; set; }
			public string Description { get; set; }
			public double PlayedSeconds { get; set; }
			public byte[] Cover { get; set; }
			public byte[] Data { get; set; }
			public Record Unmerged { get; set; }
		}

		private class Metadata : ISavedGameMetadata
		{
			public bool IsOpen { get; set; }
			public string Filename { get; set; }
			public string Description { get; set; }
			public TimeSpan TotalTimePlayed { get; set; }
			public Record Record { get; set; }
		}

		private class Resolver : IConflictResolver
		{
			public Action<ISavedGameMetadata> Choose;

			public void ChooseMetadata(ISavedGameMetadata chosenMetadata) { Choose(chosenMetadata); }
		}

		private static string PathOf(string filename)
		{
			return Path.Combine(PlayGamesPlatform.SavedGamesFolder, filename + ".savedgame");
		}

		private static Record Read(string filename)
		{
			string path = PathOf(filename);
			return File.Exists(path) ? JsonSerializer.Deserialize<Record>(File.ReadAllText(path)) : new Record { Data = new byte[0] };
		}

		private static void Write(string filename, Record record)
		{
			File.WriteAllText(PathOf(filename), JsonSerializer.Serialize(record));
		}

		private static Metadata MetadataOf(string filename, Record record, bool open)
		{
			return new Metadata
			{
				IsOpen = open,
				Filename = filename,
				Description = record.Description,
				TotalTimePlayed = TimeSpan.FromSeconds(record.PlayedSeconds),
				Record = record
			};
		}

		public void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict,
			ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
		{
			if (!PlayGamesPlatform.Instance.IsAuthenticated())
			{
				completedCallback(SavedGameRequestStatus.AuthenticationError, null);
				return;
			}

			Record record = Read(filename);
			if (record.Unmerged == null)
			{
				completedCallback(SavedGameRequestStatus.Success, MetadataOf(filename, record, true));
				return;
			}

			Metadata original = MetadataOf(filename, record, false);
			Metadata unmerged = MetadataOf(filename, record.Unmerged, false);
			var resolver = new Resolver();
			resolver.Choose = chosen =>
			{
				// The chosen version becomes the saved game and the open goes on.
				Record kept = ((Metadata)chosen).Record;
				Write(filename, new Record { Version = record.Version + 1, Description = kept.Description,
					PlayedSeconds = kept.PlayedSeconds, Cover = kept.Cover, Data = kept.Data });
				OpenWithManualConflictResolution(filename, source, prefetchDataOnConflict, conflictCallback, completedCallback);
			};
			conflictCallback(resolver, original, prefetchDataOnConflict ? record.Data : null,
				unmerged, prefetchDataOnConflict ? record.Unmerged.Data : null);
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			if (!metadata.IsOpen)
			{
				completedCallback(SavedGameRequestStatus.BadInputError, null);
				return;
			}
			completedCallback(SavedGameRequestStatus.Success, ((Metadata)metadata).Record.Data);
		}

		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
			Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			var opened = (Metadata)metadata;
			if (!opened.IsOpen)
			{
				callback(SavedGameRequestStatus.BadInputError, null);
				return;
			}
			opened.IsOpen = false;

			var written = new Record
			{
				Version = opened.Record.Version + 1,
				Description = updateForMetadata.m_updatedDescription ?? opened.Description,
				PlayedSeconds = (updateForMetadata.m_updatedPlayedTime ?? opened.TotalTimePlayed).TotalSeconds,
				Cover = updateForMetadata.m_updatedPngCoverImage ?? opened.Record.Cover,
				Data = updatedBinaryData
			};
			Record current = Read(opened.Filename);
			if (current.Version == opened.Record.Version)
			{
				Write(opened.Filename, written);
			}
			else
			{
				// Another device wrote since this one opened the saved game.
				current.Unmerged = written;
				Write(opened.Filename, current);
			}
			callback(SavedGameRequestStatus.Success, MetadataOf(opened.Filename, written, false));
		}

		/// <summary>
		/// Shows up to maxDisplayedSavedGames saved games; the player picks the first one shown, or
		/// closes the screen when there is none.
		/// </summary>
		public void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI,
			Action<SelectUIStatus, ISavedGameMetadata> callback)
		{
			if (!PlayGamesPlatform.Instance.IsAuthenticated())
			{
				callback(SelectUIStatus.AuthenticationError, null);
				return;
			}

			var shown = new List<string>(Directory.GetFiles(PlayGamesPlatform.SavedGamesFolder, "*.savedgame"));
			shown.Sort();
			if (shown.Count > maxDisplayedSavedGames)
				shown.RemoveRange((int)maxDisplayedSavedGames, shown.Count - (int)maxDisplayedSavedGames);
			UnityEngine.Debug.Log(uiTitle + ": " + shown.Count + " saved games shown");
			if (shown.Count == 0)
			{
				callback(SelectUIStatus.UserClosedUI, null);
				return;
			}

			string filename = Path.GetFileNameWithoutExtension(shown[0]);
			callback(SelectUIStatus.SavedGameSelected, MetadataOf(filename, Read(filename), false));
		}
	}
}
