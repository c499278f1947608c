/*
 * Runs the profile sync and the store-item fetch as coroutines on the singleton. StartSync ignores
 * calls made while Syncing is true. SyncRoutine fetches app data when a login account exists and
 * waits for any of the request's four callbacks, then can run the queued UpdateTask routines one
 * after another, clears Syncing and posts SYNC_COMPLETE. StartIAPFetch is tracked by
 * FetchingIAPStatus; a caller arriving mid-fetch only waits for the running fetch. The two Queue
 * methods write their payload to disc at once rather than holding it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valtelor;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;

/// <summary>
/// Keeps the local profile in step with the backend: the sync (app data into the profile, then the queued update
/// tasks) posts "Sync Complete"; the store item fetch fills the profile's purchase items.
/// Level and object payloads met while parsing responses are saved to disc by id (ValtelorIO).
/// </summary>
public class UpdaterService : SingletonScript<UpdaterService>
{
	public const string SYNC_COMPLETE = "Sync Complete";

	public enum FetchStatus { NOT_FETCHED, FETCHING, FETCHED, FAILED }

	public class UpdateTask
	{
		/// <summary>
		/// A factory rather than an IEnumerator, so each run gets a fresh enumerator.
		/// </summary>
		public readonly Func<IEnumerator> Routine;

		public UpdateTask(Func<IEnumerator> routine)
		{
			Routine = routine;
		}
	}

	public FetchStatus FetchingIAPStatus = FetchStatus.NOT_FETCHED;

	public bool Syncing { get; private set; }

	private List<UpdateTask> updateTasks = new List<UpdateTask>();

	public void AddUpdateTasks(UpdateTask[] tasks)
	{
		// Tasks pile up here until a sync runs with runUpdateTasks set to true.
		updateTasks.AddRange(tasks);
	}

	public void QueueGameLevelData(long gameLevelId, string gameData)
	{
		ValtelorIO.SaveGameLevelData(gameLevelId, gameData);   // read back from disc (ValtelorIO.LoadGameLevelData, ValtelorAdService.IsDataReady)
	}

	public void QueueGameObjectData(long gameObjectId, List<NameStringValueResponse> items)
	{
		ValtelorIO.SaveGameObjectData(gameObjectId, items);
	}

	public void StartSync(bool runUpdateTasks)
	{
		// A call made during a sync is dropped, not deferred, so its runUpdateTasks value has no
		// effect.
		if (Syncing)
			return;
		StartCoroutine(SyncRoutine(runUpdateTasks));
	}

	private IEnumerator SyncRoutine(bool runUpdateTasks)
	{
		Syncing = true;

		// An id of 0 or below means nobody is logged in, so the app-data fetch is skipped and only
		// the tasks can run.
		if (MenuManager.Instance.LoginAccountId > 0)
		{
			bool done = false;
			AppDataRequest request = new AppDataRequest();
			request.OnRequestCompletion += (obj) =>
			{
				AppResponse response = obj.GetResponse<AppResponse>();
				if (response != null && response.valid)
				{
					new AppDataHelper().ParseAppResponse(MenuManager.Instance.LoginAccountId.ToString(), response);
				}
				else
				{
					Debug.LogWarning("Sync: app data was not valid: " + obj.Response);
				}
				// Every callback sets done, whatever the outcome, so the wait loop below ends on
				// success and failure alike.
				done = true;
			};
			request.OnRequestError += (obj) => { Debug.LogWarning("Sync: " + obj.Response); done = true; };
			request.OnRequestFailed += (obj) => { done = true; };
			request.OnRequestInvalid += (obj) => { done = true; };
			ValtelorAPI.AppData(request);

			// Checks once per frame until one of the request callbacks has fired.
			while (!done)
				yield return null;
		}

		if (runUpdateTasks)
		{
			// The list is copied and cleared before the loop, so tasks added while these run stay
			// queued for the next sync rather than changing the list being iterated.
			List<UpdateTask> tasks = new List<UpdateTask>(updateTasks);
			updateTasks.Clear();
			// Each task's coroutine finishes before the next one starts.
			foreach (UpdateTask task in tasks)
				yield return StartCoroutine(task.Routine());
		}

		Syncing = false;
		// SYNC_COMPLETE is posted even when the app-data request failed or was invalid.
		MessengerService.Instance.PostMessage(SYNC_COMPLETE);
	}

	public IEnumerator StartIAPFetch()
	{
		// A second caller waits for the running fetch and starts no request of its own; it learns
		// the outcome only from FetchingIAPStatus.
		if (FetchingIAPStatus == FetchStatus.FETCHING)
		{
			while (FetchingIAPStatus == FetchStatus.FETCHING)
				yield return null;
			yield break;
		}

		FetchingIAPStatus = FetchStatus.FETCHING;
		GetPurchaseItemsRequest request = new GetPurchaseItemsRequest();
		request.OnRequestCompletion += (obj) =>
		{
			PurchaseItemListResponse response = obj.GetResponse<PurchaseItemListResponse>();
			if (response != null && response.valid)
			{
				// The profile's existing list is cleared and refilled in place, so anything
				// holding a reference to it sees the new items.
				List<PurchaseItemData> items = MenuManager.Instance.profiles.currentProfile.appInfo.purchaseItems;
				items.Clear();
				foreach (PurchaseItemResponse item in response.getItems())
					items.Add((PurchaseItemData)item);
				FetchingIAPStatus = FetchStatus.FETCHED;
			}
			else
			{
				FetchingIAPStatus = FetchStatus.FAILED;
			}
		};
		request.OnRequestError += (obj) => { FetchingIAPStatus = FetchStatus.FAILED; };
		request.OnRequestFailed += (obj) => { FetchingIAPStatus = FetchStatus.FAILED; };
		request.OnRequestInvalid += (obj) => { FetchingIAPStatus = FetchStatus.FAILED; };
		APIHandler.Instance.MakeAPIRequest(request);

		// Ends when a callback sets FETCHED or FAILED; after either one, a later call starts a new
		// fetch.
		while (FetchingIAPStatus == FetchStatus.FETCHING)
			yield return null;
	}
}
