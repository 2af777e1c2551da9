/*
 * Requests, lists and deletes server-side blobs for the authenticated user. BlobDescription turns
 * one reply dictionary into a path and numeric id. Each public call on BlobService checks that
 * Start has fetched the UserService and that the user is authenticated. It then sends a request
 * whose completion handler builds the result. The handler completes the returned operation first
 * and then invokes the optional callback with the same value.
 */
using System;
using System.Collections.Generic;

namespace MelriLor.FenbeLio.Services
{
	public class BlobDescription
	{
		public string Path { get; private set; }
		public int ID {get; private set; }

		/// <summary>
		/// Requires a non-null tree holding both "path" and "id". List entries that are not
		/// dictionaries reach this method as null through the "as" cast in OnUserBlobsRetrieved and
		/// are rejected here.
		/// </summary>
		public static BlobDescription CreateFromDataTree(IDictionary<string, object> dataTree)
		{
			string path;
			int id;
			if ((dataTree != null) && dataTree.TryGetTypedValue("path", out path) && dataTree.TryGetTypedValue("id", out id))
			{
				var newBlobDesc = new BlobDescription();
				newBlobDesc.Path = path;
				newBlobDesc.ID = id;
				return newBlobDesc;
			}
			return null;
		}

		public override string ToString ()
		{
			return string.Format ("[BlobDescription: Path={0}, ID={1}]", Path, ID);
		}
	}

	public class BlobService : OnlineService
	{
		private UserService m_userService;

		public BlobService ()
		{
		}

		public override void Start (IRequestManager requestManager, IOnlineServiceManager serviceManager)
		{
			base.Start (requestManager, serviceManager);
			m_userService = serviceManager.GetService<UserService>();
		}

		public AsyncFenbeLioOperation<BlobDescription> GetNewBlob(string type, AWSServicesService.CognitoAuthDetails awsAuth, Action<BlobDescription> onNewBlobRetreived = null)
		{
			// A null return means no request was sent, either because Start has not run or because
			// no user is authenticated.
			if (m_userService == null || m_userService.IsCurrentUserAuthenticated == false)
				return null;

			var request = new Request("/blob/get_new", m_userService.CurrentUser);
			request.SetArgument("type", type);
			// awsAuth must be non-null because its IdentityID is read unconditionally.
			request.SetArgument("aws_identity", awsAuth.IdentityID);
			var op = new AsyncFenbeLioOperation<BlobDescription>(request);
			request.SetCompleteCallback((Request r) => OnNewBlobRetrieved(r, op, onNewBlobRetreived));
			m_requestManager.SendRequest(request);
			return op;
		}

		public AsyncFenbeLioOperation<List<BlobDescription>> GetBlobs(string type, Action<List<BlobDescription>> onUserBlobsRetreived = null)
		{
			if (m_userService == null || m_userService.IsCurrentUserAuthenticated == false)
				return null;

			var request = new Request("/blob/get", m_userService.CurrentUser);
			// The "type" argument is left out when type is null or empty, whereas GetNewBlob and
			// DeleteBlobs always set it as given.
			if (string.IsNullOrEmpty(type) == false)
			{
				request.SetArgument("type", type);
			}
			var op = new AsyncFenbeLioOperation<List<BlobDescription>>(request);
			request.SetCompleteCallback((Request r) => OnUserBlobsRetrieved(r, op, onUserBlobsRetreived));
			m_requestManager.SendRequest(request);
			return op;
		}

		public AsyncFenbeLioOperation<bool> DeleteBlobs(string type, List<int> specificIds, List<int> excludedIds, Action<bool> onDeleteFinished = null)
		{
			if (m_userService == null || m_userService.IsCurrentUserAuthenticated == false)
				return null;

			var request = new Request("/blob/delete", m_userService.CurrentUser);
			request.SetArgument("type", type);
			// Each id list is added as an argument only when it is non-null, so passing null omits
			// that argument entirely rather than sending an empty list.
			if (specificIds != null)
			{
				request.SetArgument("ids", specificIds);
			}
			if (excludedIds != null)
			{
				request.SetArgument("excluded_ids", excludedIds);
			}
			var op = new AsyncFenbeLioOperation<bool>(request);
			request.SetCompleteCallback((Request r) => OnUserBlobsDeleted(r, op, onDeleteFinished));
			m_requestManager.SendRequest(request);
			return op;
		}

		private void OnNewBlobRetrieved(Request r, AsyncFenbeLioOperation<BlobDescription> op, Action<BlobDescription> onNewBlobRetreived)
		{
			BlobDescription blobDescription = null;
			if (r.IsSuccessful)
			{
				blobDescription = BlobDescription.CreateFromDataTree(r.ResponseData);
			}
			op.Complete(blobDescription);
			if (onNewBlobRetreived != null)
			{
				onNewBlobRetreived.Invoke(blobDescription);
			}
		}

		private void OnUserBlobsRetrieved(Request r, AsyncFenbeLioOperation<List<BlobDescription>> op, Action<List<BlobDescription>> onUserBlobsRetreived)
		{
			List<BlobDescription> blobsList = null;
			IList<object> blobs;
			// blobsList stays null when the request failed or the reply lacks "blobs", and becomes
			// an empty list when "blobs" is an empty array. Malformed entries are skipped: for
			// example, three entries with one lacking "path" give a list of two.
			if (r.IsSuccessful && r.ResponseData.TryGetTypedValue("blobs", out blobs))
			{
				blobsList = new List<BlobDescription>();
				for (int i = 0; i < blobs.Count; i++)
				{
					var blobDescription = BlobDescription.CreateFromDataTree(blobs[i] as IDictionary<string, object>);
					if (blobDescription != null)
					{
						blobsList.Add(blobDescription);
					}
				}
			}
			op.Complete(blobsList);
			if (onUserBlobsRetreived != null)
			{
				onUserBlobsRetreived.Invoke(blobsList);
			}
		}

		private void OnUserBlobsDeleted(Request r, AsyncFenbeLioOperation<bool> op, Action<bool> onDeleteFinished)
		{
			// The reported bool is only the request's success flag; the reply body is not
			// inspected.
			op.Complete(r.IsSuccessful);
			if (onDeleteFinished != null)
			{
				onDeleteFinished.Invoke(r.IsSuccessful);
			}
		}
	}
}
