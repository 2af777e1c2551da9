/*
 * Reads values from Facebook responses parsed into nested string-keyed dictionaries and lists.
 * ParsePermissions validates a permissions subtree and fills granted and declined lists, and
 * GetMemberFromSubTree follows a key path through nested dictionaries to its last value.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace MelriLor.Social
{
	public static class FacebookHelpers
	{
		/// <summary>
		/// Parses facebook permissions from the response dictionary.
		/// </summary>
		/// <returns><c>true</c>, If its inner contents validate, <c>false</c> otherwise.</returns>
		/// <param name="permissionsSubTree">The subtree of a Facebook response containing permissions.</param>
		/// <param name="permissionsGranted">A list to hold what permissions have been granted.</param>
		/// <param name="permissionsDeclined">A list to hold what permissions have been declined</param>
		public static bool ParsePermissions(IDictionary<string, object> permissionsSubTree, ref List<string> permissionsGranted,
		                                    ref List<string> permissionsDeclined)
		{
			if (null != permissionsSubTree)
			{
				object dataList;
				// Only the first "data" entry is checked for "permission" and "status" keys; an
				// empty list or a missing or non-list "data" returns false and leaves both lists
				// untouched.
				if (permissionsSubTree.TryGetValue("data", out dataList) && dataList is IList<object>)
				{
					var asList = dataList as IList<object>;
					if (asList.Count == 0)
					{
						return false;
					}
					var inner0 = asList[0] as IDictionary<string, object>;
					if (null != inner0 && inner0.ContainsKey("permission") && inner0.ContainsKey("status"))
					{
						return ParsePermissionsInternal(asList, ref permissionsGranted, ref permissionsDeclined);
					}
				}
			}

			return false;
		}

		private static bool ParsePermissionsInternal(IList<object> dataList, ref List<string> permissionsGranted,
		                                             ref List<string> permissionsDeclined)
		{
			// Both ref lists are replaced, so any earlier contents are discarded.
			permissionsGranted = new List<string>();
			permissionsDeclined = new List<string>();

			for (int i=0; i<dataList.Count; i++)
			{
				var dataEntry = dataList[i] as IDictionary<string, object>;

				object valueObj;
				object permsObj;
				// Entries that are not dictionaries or lack string status and permission values
				// are skipped, and other statuses are ignored. Example: [{permission: email,
				// status: granted}, {permission: user_friends, status: declined}] gives granted
				// [email] and declined [user_friends].
				if (null != dataEntry
					&& dataEntry.TryGetValue("status", out valueObj) && valueObj is string
					&& dataEntry.TryGetValue("permission", out permsObj) && permsObj is string)
				{
					if (valueObj as string == "granted")
					{
						permissionsGranted.Add(permsObj as string);
					}
					else if (valueObj as string == "declined")
					{
						permissionsDeclined.Add(permsObj as string);
					}
				}
			}

			return true;
		}

		public static object GetMemberFromSubTree(IDictionary<string, object> dataDict, params string[] treeLevels)
		{
			var currDict = dataDict;
			// Walks every key but the last; a missing key returns null, and a non-dictionary value
			// stops the walk so the final check returns null too.
			for (int i=0; i<treeLevels.Length - 1; i++)
			{
				object outerObj;
				if (currDict.TryGetValue(treeLevels[i], out outerObj))
				{
					currDict = outerObj as IDictionary<string, object>;
					if (null == currDict)
					{
						break;
					}
				}
				else
				{
					return null;
				}
			}

			object innerObj;
			if (null != currDict && currDict.TryGetValue(treeLevels[treeLevels.Length - 1], out innerObj))
			{
				return innerObj;
			}

			return null;
		}
	}
}
