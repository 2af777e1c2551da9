/*
 * Builds a friend record from one entry of a parsed Facebook response dictionary, keeping its
 * name, id and nested picture URL.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace MelriLor.Social
{
	public class FacebookFriend
	{
		public string Name { get; private set; }
		public string ID { get; private set; }
		public string PictureURL { get; private set; }


		public static FacebookFriend CreateFromDictionary(IDictionary<string, object> fbDict)
		{
			// Returns null when the dictionary is null or has no "id" key.
			if (null != fbDict)
			{
				object idObj;
				if (fbDict.TryGetValue("id", out idObj))
				{
					var friendID = idObj as string;
					var friendName = string.Empty;
					object nameObj;
					if (fbDict.TryGetValue("name", out nameObj))
					{
						// Non-string values become null through the as casts, while a missing
						// "name" leaves the empty string.
						friendName = nameObj as string;
					}
					// Reads fbDict["picture"]["data"]["url"], giving null if any level is missing.
					var friendPicture = FacebookHelpers.GetMemberFromSubTree(fbDict, "picture", "data", "url") as string;
					return new FacebookFriend()
					{
						Name = friendName,
						ID = friendID,
						PictureURL = friendPicture
					};
				}
			}

			return null;
		}

		public override string ToString()
		{
			return string.Format(
				"[FacebookFriend: Name={0}, ID={1}, PictureURL={2}]",
				Name,
				ID,
				PictureURL
				);
		}
	}
}
