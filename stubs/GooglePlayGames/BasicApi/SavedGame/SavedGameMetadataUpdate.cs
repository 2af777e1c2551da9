// Stand-in for Google Play Games for Unity: SavedGameMetadataUpdate, the changes a commit makes to a
// saved game's metadata, built with its Builder.
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
	public class SavedGameMetadataUpdate
	{
		internal string m_updatedDescription;
		internal TimeSpan? m_updatedPlayedTime;
		internal byte[] m_updatedPngCoverImage;

		public class Builder
		{
			private string m_description;
			private TimeSpan? m_playedTime;
			private byte[] m_pngCoverImage;

			public Builder WithUpdatedDescription(string description)
			{
				m_description = description;
				return this;
			}

			public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
			{
				m_playedTime = newPlayedTime;
				return this;
			}

			public Builder WithUpdatedPngCoverImage(byte[] newPngCoverImage)
			{
				m_pngCoverImage = newPngCoverImage;
				return this;
			}

			public SavedGameMetadataUpdate Build()
			{
				return new SavedGameMetadataUpdate
				{
					m_updatedDescription = m_description,
					m_updatedPlayedTime = m_playedTime,
					m_updatedPngCoverImage = m_pngCoverImage
				};
			}
		}
	}
}
