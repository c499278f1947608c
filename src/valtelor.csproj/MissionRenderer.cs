/*
 * Draws a mission challenge as a clickable ad unit with Unity's immediate-mode GUI and carries out
 * the preview, accept and quit actions for a mission. Render checks that a Mission is set and
 * picks a drawing method from the inherited LayoutType. The banner lays out the owner's picture,
 * name, a challenge caption and a "View" label, then covers the whole rect with a button that
 * opens the mission preview. MissionStatusCheck routes a mission by its invite status to preview
 * or accept. Accept and quit each build a MissionStatusRequest, tie the loading dialog to its
 * begin and end events, and in a completion callback read the reply, send analytics tags and show
 * server messages.
 */
using UnityEngine;

namespace Valtelor {

	/// <summary>
	/// Serializable lets Unity show and save the public style fields and spacing of this renderer
	/// in the inspector.
	/// </summary>
	[System.Serializable]
	public class MissionRenderer : BaseRenderer {

		/// <summary>
		/// missionBorderStyle draws the full-rect button laid over the banner, the picture style
		/// draws the square profile image, and the name, challenge and view styles draw the three
		/// text labels.
		/// </summary>
		public GUIStyle missionBorderStyle;
		public GUIStyle missionOwnerPictureStyle;
		public GUIStyle missionOwnerNameStyle;
		public GUIStyle missionChallengeStyle;
		public GUIStyle missionViewButtonStyle;
		
		/// <summary>
		/// The space between different items in the mission item unit
		/// </summary>
		public int spacing = 5;

		/// <summary>
		/// mission wrapper retrieved from an API request
		/// </summary>
		public MissionWrapper Mission { get; set;}
		
		/// <summary>
		/// the main rendering function
		/// </summary>
		public override void Render(Rect rect)
		{
			// Without a mission nothing is drawn, which also keeps the banner code from
			// dereferencing Mission.Mission.
			if(Mission == null)
				return;

			// A LayoutType with no matching case draws nothing.
			switch(LayoutType)
			{
				case AdLayoutType.click_banner:
					RenderChallengeBanner(rect);
					break;
				case AdLayoutType.click_full:
				RenderChallengeFull();
					break;
				case AdLayoutType.click_leaderboard:
					RenderChallengeLeaderboard(rect);
					break;
				case AdLayoutType.click_skyscraper:
					RenderChallengeSkyscraper();
					break;
			}
		}
		
		private void RenderChallengeBanner(Rect rect)
		{
			// BeginArea makes the layout below relative to rect and clips it there; it must be
			// closed by the EndArea after EndHorizontal or the GUI layout stack is left
			// unbalanced.
			GUILayout.BeginArea(rect);
			
			// The picture is a square whose side fills the height minus top and bottom spacing,
			// and maxWidth is what is left for the text after the picture, four horizontal
			// spacings and the button. Example: a 320x60 rect with spacing 5 gives a 50-pixel
			// picture and maxWidth = 320 - (50 + 20 + 100) = 150.
			float minHeight = rect.height-spacing*2;
			float buttonWidth = 100;
			float maxWidth = rect.width-(minHeight+4*spacing+buttonWidth);
			
			DefaultMission mission = this.Mission.Mission;
			
			GUILayout.BeginHorizontal(GUILayout.Width(rect.width));
			{
				// The owner's picture is looked up in the "ProfileImages" cache by the owner's
				// profileImage key, and the texture it returns is drawn as a label.
				ImageAsset profileAsset = MenuManager.Instance.caches.GetAsset ("ProfileImages", mission.owner.profileImage);
				Texture2D profileTexture = profileAsset.GetImage();
				GUILayout.Space(spacing);
				// Spacing above and below a picture of height rect.height - 2*spacing fills the
				// banner height exactly, so the picture sits centred vertically.
				GUILayout.BeginVertical(GUILayout.ExpandWidth(false));
				GUILayout.Space(spacing);
				GUILayout.Label(profileTexture, missionOwnerPictureStyle, GUILayout.Height(rect.height-spacing*2), GUILayout.Width(rect.height-spacing*2));
				GUILayout.Space(spacing);
				GUILayout.EndVertical();
				GUILayout.Space(spacing);
				GUILayout.BeginVertical(GUILayout.ExpandWidth(false));
			
				string missionOwnerName = mission.owner.getDisplay();

				// The flexible spaces above and below the two text labels push them to the
				// vertical middle of the banner.
				GUILayout.FlexibleSpace();
				
				// MaxWidth keeps a long owner name or caption from widening the column and pushing
				// the View label past the right edge.
				GUILayout.Label(missionOwnerName, missionOwnerNameStyle, GUILayout.MaxWidth(maxWidth));
				GUILayout.Label(LocalizationManager.Instance["BeenChallenged"], missionChallengeStyle, GUILayout.MaxWidth(maxWidth));

				GUILayout.FlexibleSpace();

				GUILayout.EndVertical();

				GUILayout.Space(spacing);
				
				// This column expands to take whatever width is left, so the fixed-width View
				// label ends up at the right side.
				GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
				// "View" is only a label styled like a button; clicks are handled by the full-rect
				// button drawn after the area.
				GUILayout.Label("View", missionViewButtonStyle, GUILayout.Width(buttonWidth));
				GUILayout.EndVertical();
				
				GUILayout.Space(spacing);
			}
			GUILayout.EndHorizontal();
			
			GUILayout.EndArea();
			
			// Drawn after EndArea, this button uses the absolute rect and covers the whole banner;
			// the labels inside do not take clicks, so a click anywhere in the banner reaches it.
			// Its text is empty, so only missionBorderStyle shows.
			if(GUI.Button(rect, string.Empty, missionBorderStyle))
			{
				MenuManager.Navigation.ClearBackStack();
				// The mission id is stored on MenuManager before NavigateTo, so it is already in
				// place when the preview menu is shown; MainMenu and MissionMenu are passed along
				// with the target.
				MenuManager.Instance.MissionId = Mission.Mission.missionId;
				MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MissionPreviewMenu, false, new MenuIdentifier[] {MenuManager.Navigation.MainMenu, MenuManager.Navigation.MissionMenu});
			}
		}
		
		private void RenderChallengeLeaderboard(Rect rect)
		{
		
		}
		
		private void RenderChallengeFull()
		{
			
		}
		
		private void RenderChallengeSkyscraper()
		{
			
		}

		/// <summary>
		/// Sends an analytics tag chosen by the mission's invite status, then stores the id and
		/// opens the preview. Unlike the banner click it leaves the back stack as it is. A status
		/// with no case sends no tag but still navigates.
		/// </summary>
		private void MissionPreview(DefaultMission mission)
		{
			switch(mission.InviteStatus)
			{
			case MissionInviteStatus.ACCEPTED:
				ValtelorAPI.SendAnalytic ("Mission_Menu_Accepted_Mission_Detail_Pressed");
				break;
			case MissionInviteStatus.ACTIVE:
				ValtelorAPI.SendAnalytic ("Mission_Menu_Active_Mission_Detail_Pressed");
				break;
			case MissionInviteStatus.PENDING:
				ValtelorAPI.SendAnalytic ("Mission_Menu_Pending_Mission_Detail_Pressed");
				break;
			case MissionInviteStatus.UPDATED:
				ValtelorAPI.SendAnalytic ("Mission_Menu_Updated_Mission_Detail_Pressed");
				break;
			case MissionInviteStatus.COMPLETED:
				ValtelorAPI.SendAnalytic ("Mission_Menu_Completed_Mission_Detail_Pressed");
				break;
			}
			MenuManager.Instance.MissionId = mission.missionId;
			MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MissionPreviewMenu);
		}
		
		/// <summary>
		/// Sends a declined tag for the current status, then asks the server to set the mission to
		/// QUIT. The mission is removed from the current profile's list only once the server reply
		/// is valid.
		/// </summary>
		private void MissionQuit(DefaultMission mission)
		{
			switch(mission.InviteStatus)
			{
			case MissionInviteStatus.ACCEPTED:
				ValtelorAPI.SendAnalytic ("Mission_Menu_Accepted_Mission_Declined");
				break;
			case MissionInviteStatus.ACTIVE:
				ValtelorAPI.SendAnalytic ("Mission_Menu_Active_Mission_Declined");
				break;
			case MissionInviteStatus.PENDING:
				ValtelorAPI.SendAnalytic ("Mission_Menu_Pending_Mission_Declined");
				break;
			case MissionInviteStatus.UPDATED:
				ValtelorAPI.SendAnalytic ("Mission_Menu_Updated_Mission_Declined");
				break;
			case MissionInviteStatus.COMPLETED:
				ValtelorAPI.SendAnalytic ("Mission_Menu_Completed_Mission_Declined");
				break;
			}
			MissionStatusRequest request = new MissionStatusRequest();
			request.Status = MissionInviteStatus.QUIT;
			request.MissionId = mission.missionId;
			// The mission rides along as InternalData and is read back as m in the callback, so
			// the callback works on the same mission the request was made for.
			request.InternalData = mission;
			// The loading text is a localized string formatted with the mission title.
			request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.Mission.Quit", mission.title]);
			// The loading dialog is shown when the request begins and hidden when it ends,
			// whatever the outcome.
			request.OnRequestBegin += DialogManager.Instance.ShowLoading;
			request.OnRequestEnd += DialogManager.Instance.HideLoading;
			// The status switches inside read mission.InviteStatus when the reply arrives, not
			// when the request was sent, so tags follow the status the mission has at that point.
			request.OnRequestCompletion += delegate(APIRequest obj){
				DefaultMission m = obj.GetInternalData<DefaultMission>();
				MissionStatusRequest ms = obj as MissionStatusRequest;
				// ReturnAppResponse selects the reply type: an AppResponse is tried first, and a
				// ValtelorResponse is read when that comes back null.
				if (ms.ReturnAppResponse)
				{
					var response = obj.GetResponse<Valtelor.Services.Responses.Games.AppResponse>();
				if(response != null)
					{
						if(response.valid)
							{
							// A valid AppResponse is parsed into app data by a new AppDataHelper
							// (with a null second argument) and the helper is cleared straight
							// after.
							AppDataHelper helper = new AppDataHelper();
							helper.ParseAppResponse(response, null);
							helper.Clear();
							// The local mission list is changed only after the server confirms the
							// quit, so a failed request leaves it untouched.
							MenuManager.Instance.profiles.currentProfile.missions.Remove(m);
							ValtelorAPI.SendAnalytic (AnalyticDefinedTags.Mission_Quit, (long)obj.GetInternalData<DefaultMission>().missionId);
							switch(mission.InviteStatus)
							{
							case MissionInviteStatus.ACCEPTED:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Accepted_Mission_Declined_Success");
								break;
							case MissionInviteStatus.ACTIVE:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Active_Mission_Declined_Success");
								break;
							case MissionInviteStatus.PENDING:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Pending_Mission_Declined_Success");
								break;
							case MissionInviteStatus.UPDATED:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Updated_Mission_Declined_Success");
								break;
							case MissionInviteStatus.COMPLETED:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Completed_Mission_Declined_Success");
								break;
							}
							}else{
							// A server message is shown only when it is non-empty; the failed tag
							// is sent either way.
							string message = response.message;
							if(!string.IsNullOrEmpty(message))
								DialogManager.Instance.ShowAlert(message);
							switch(mission.InviteStatus)
							{
							case MissionInviteStatus.ACCEPTED:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Accepted_Mission_Declined_Failed");
								break;
							case MissionInviteStatus.ACTIVE:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Active_Mission_Declined_Failed");
								break;
							case MissionInviteStatus.PENDING:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Pending_Mission_Declined_Failed");
								break;
							case MissionInviteStatus.UPDATED:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Updated_Mission_Declined_Failed");
								break;
							case MissionInviteStatus.COMPLETED:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Completed_Mission_Declined_Failed");
								break;
							}
							}
						}
						else {
						// Fallback when the reply could not be read as an AppResponse: it is read
						// again as a plain ValtelorResponse and handled the same way, but without
						// AppDataHelper parsing.
						var valtelorResponse = obj.GetResponse<Valtelor.Services.Responses.ValtelorResponse>();
						if(valtelorResponse != null)
							{
							if(valtelorResponse.valid)
							{
							MenuManager.Instance.profiles.currentProfile.missions.Remove(m);
							switch(mission.InviteStatus)
							{
							case MissionInviteStatus.ACCEPTED:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Accepted_Mission_Declined_Success");
								break;
							case MissionInviteStatus.ACTIVE:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Active_Mission_Declined_Success");
								break;
							case MissionInviteStatus.PENDING:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Pending_Mission_Declined_Success");
								break;
							case MissionInviteStatus.UPDATED:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Updated_Mission_Declined_Success");
								break;
							case MissionInviteStatus.COMPLETED:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Completed_Mission_Declined_Success");
								break;
							}
							ValtelorAPI.SendAnalytic (AnalyticDefinedTags.Mission_Quit, (long)obj.GetInternalData<DefaultMission>().missionId);
							
						}else{
							string message = valtelorResponse.message;
							if(!string.IsNullOrEmpty(message))
								DialogManager.Instance.ShowAlert(message);
							switch(mission.InviteStatus)
							{
							case MissionInviteStatus.ACCEPTED:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Accepted_Mission_Declined_Failed");
								break;
							case MissionInviteStatus.ACTIVE:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Active_Mission_Declined_Failed");
								break;
							case MissionInviteStatus.PENDING:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Pending_Mission_Declined_Failed");
								break;
							case MissionInviteStatus.UPDATED:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Updated_Mission_Declined_Failed");
								break;
							case MissionInviteStatus.COMPLETED:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Completed_Mission_Declined_Failed");
								break;
							}
						}
					}else{
						switch(mission.InviteStatus)
						{
						case MissionInviteStatus.ACCEPTED:
							ValtelorAPI.SendAnalytic ("Mission_Menu_Accepted_Mission_Declined_Failed");
							break;
						case MissionInviteStatus.ACTIVE:
							ValtelorAPI.SendAnalytic ("Mission_Menu_Active_Mission_Declined_Failed");
							break;
						case MissionInviteStatus.PENDING:
							ValtelorAPI.SendAnalytic ("Mission_Menu_Pending_Mission_Declined_Failed");
							break;
						case MissionInviteStatus.UPDATED:
							ValtelorAPI.SendAnalytic ("Mission_Menu_Updated_Mission_Declined_Failed");
							break;
						case MissionInviteStatus.COMPLETED:
							ValtelorAPI.SendAnalytic ("Mission_Menu_Completed_Mission_Declined_Failed");
							break;
						}
							// Reached when neither reply type could be read; the user gets the
							// generic localized server-error alert instead of a server message.
							DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"], LocalizationManager.Instance["Dialog.Alert.ServerError.Message"]);
						}
					}
				}
				else {
					// On the plain-reply path only ValtelorResponse is tried; a valid reply
					// removes the mission and sends the success and Mission_Quit tags.
					var response = obj.GetResponse<Valtelor.Services.Responses.ValtelorResponse>();
					if(response != null)
					{
						if(response.valid)
						{
							MenuManager.Instance.profiles.currentProfile.missions.Remove(m);
							switch(mission.InviteStatus)
							{
							case MissionInviteStatus.ACCEPTED:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Accepted_Mission_Declined_Success");
								break;
							case MissionInviteStatus.ACTIVE:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Active_Mission_Declined_Success");
								break;
							case MissionInviteStatus.PENDING:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Pending_Mission_Declined_Success");
								break;
							case MissionInviteStatus.UPDATED:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Updated_Mission_Declined_Success");
								break;
							case MissionInviteStatus.COMPLETED:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Completed_Mission_Declined_Success");
								break;
							}
							ValtelorAPI.SendAnalytic (AnalyticDefinedTags.Mission_Quit, (long)obj.GetInternalData<DefaultMission>().missionId);
							
						}else{
							switch(mission.InviteStatus)
							{
							case MissionInviteStatus.ACCEPTED:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Accepted_Mission_Declined_Failed");
								break;
							case MissionInviteStatus.ACTIVE:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Active_Mission_Declined_Failed");
								break;
							case MissionInviteStatus.PENDING:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Pending_Mission_Declined_Failed");
								break;
							case MissionInviteStatus.UPDATED:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Updated_Mission_Declined_Failed");
								break;
							case MissionInviteStatus.COMPLETED:
								ValtelorAPI.SendAnalytic ("Mission_Menu_Completed_Mission_Declined_Failed");
								break;
							}
							string message = response.message;
							if(!string.IsNullOrEmpty(message))
								DialogManager.Instance.ShowAlert(message);
						}
					}else{
						switch(mission.InviteStatus)
						{
						case MissionInviteStatus.ACCEPTED:
							ValtelorAPI.SendAnalytic ("Mission_Menu_Accepted_Mission_Declined_Failed");
							break;
						case MissionInviteStatus.ACTIVE:
							ValtelorAPI.SendAnalytic ("Mission_Menu_Active_Mission_Declined_Failed");
							break;
						case MissionInviteStatus.PENDING:
							ValtelorAPI.SendAnalytic ("Mission_Menu_Pending_Mission_Declined_Failed");
							break;
						case MissionInviteStatus.UPDATED:
							ValtelorAPI.SendAnalytic ("Mission_Menu_Updated_Mission_Declined_Failed");
							break;
						case MissionInviteStatus.COMPLETED:
							ValtelorAPI.SendAnalytic ("Mission_Menu_Completed_Mission_Declined_Failed");
							break;
						}
						// A null reply is treated as a server error, with the failed tag sent
						// before the generic alert.
						DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"], LocalizationManager.Instance["Dialog.Alert.ServerError.Message"]);
					}
				}
			};
			// The request is sent only after every handler is attached, so the begin, end and
			// completion events all reach them.
			APIHandler.Instance.MakeAPIRequest(request);
		}
		/// <summary>
		/// Sends the accepted tag at once, then asks the server to set the mission to ACCEPTED.
		/// Success only sends analytics and, for an AppResponse, parses app data; the local mission
		/// list is not changed.
		/// </summary>
		private void MissionAccept(DefaultMission mission)
		{
			ValtelorAPI.SendAnalytic ("Mission_Menu_Pending_Mission_Accepted");
			MissionStatusRequest request = new MissionStatusRequest();
			request.Status = MissionInviteStatus.ACCEPTED;
			request.MissionId = mission.missionId;
			request.InternalData = mission;
			// Unlike quit, the loading text here is not formatted with the mission title.
			request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.Mission.Accept"]);
			request.OnRequestBegin += DialogManager.Instance.ShowLoading;
			request.OnRequestEnd += DialogManager.Instance.HideLoading;
			request.OnRequestCompletion += delegate(APIRequest obj){
				DefaultMission m = obj.GetInternalData<DefaultMission>();
				MissionStatusRequest ms = obj as MissionStatusRequest;
				// Same order of fallbacks as quit: AppResponse, then ValtelorResponse, then the
				// generic server-error alert when both are null.
				if (ms.ReturnAppResponse)
				{
					var response = obj.GetResponse<Valtelor.Services.Responses.Games.AppResponse>();
					if(response != null)
					{
						if(response.valid)
						{
							// The AppResponse is parsed into app data before the success tags are
							// sent, and the helper is cleared afterwards.
							AppDataHelper helper = new AppDataHelper();
							helper.ParseAppResponse(response, null);
							helper.Clear();
							ValtelorAPI.SendAnalytic ("Mission_Menu_Pending_Mission_Accepted_Success");
							ValtelorAPI.SendAnalytic (AnalyticDefinedTags.Mission_Accepted, (long)m.missionId);
						}else{
							ValtelorAPI.SendAnalytic ("Mission_Menu_Pending_Mission_Accepted_Failed");
							string message = response.message;
							if(!string.IsNullOrEmpty(message))
								DialogManager.Instance.ShowAlert(message);
						}
					}
					else {
						// An AppResponse that could not be read falls back to a ValtelorResponse,
						// which carries only the valid flag and message.
						var valtelorResponse = obj.GetResponse<Valtelor.Services.Responses.ValtelorResponse>();
						if(valtelorResponse != null)
						{
							if(valtelorResponse.valid)
							{
								ValtelorAPI.SendAnalytic ("Mission_Menu_Pending_Mission_Accepted_Success");
								ValtelorAPI.SendAnalytic (AnalyticDefinedTags.Mission_Accepted, (long)obj.GetInternalData<DefaultMission>().missionId);
							}else{
								ValtelorAPI.SendAnalytic ("Mission_Menu_Pending_Mission_Accepted_Failed");
								string message = valtelorResponse.message;
								if(!string.IsNullOrEmpty(message))
									DialogManager.Instance.ShowAlert(message);
							}
						}else{
							ValtelorAPI.SendAnalytic ("Mission_Menu_Pending_Mission_Accepted_Failed");
							DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"], LocalizationManager.Instance["Dialog.Alert.ServerError.Message"]);
						}
					}
				}
				else {
					var response = obj.GetResponse<Valtelor.Services.Responses.ValtelorResponse>();
					if(response != null)
					{
						if(response.valid)
						{
							ValtelorAPI.SendAnalytic ("Mission_Menu_Pending_Mission_Accepted_Success");
							ValtelorAPI.SendAnalytic (AnalyticDefinedTags.Mission_Accepted, (long)obj.GetInternalData<DefaultMission>().missionId);
						}else{
							ValtelorAPI.SendAnalytic ("Mission_Menu_Pending_Mission_Accepted_Failed");
							string message = response.message;
							if(!string.IsNullOrEmpty(message))
								DialogManager.Instance.ShowAlert(message);
						}
					}else{
						// Neither a success nor a server message is available here, so the failed
						// tag is sent and the generic localized error is shown.
						ValtelorAPI.SendAnalytic ("Mission_Menu_Pending_Mission_Accepted_Failed");
						DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"], LocalizationManager.Instance["Dialog.Alert.ServerError.Message"]);
					}
				}
			};
			// Dispatched last, once the loading and completion handlers are in place.
			APIHandler.Instance.MakeAPIRequest(request);
		}
		/// <summary>
		/// ACTIVE, UPDATED, ACCEPTED and COMPLETED missions open the preview, and a PENDING mission
		/// is accepted straight away with no navigation. Any other status, such as QUIT, does
		/// nothing.
		/// </summary>
		private void MissionStatusCheck(DefaultMission mission)
		{
			switch(mission.InviteStatus)
			{
			case MissionInviteStatus.ACTIVE:
			case MissionInviteStatus.UPDATED:
				MissionPreview(mission);
				break;
			case MissionInviteStatus.ACCEPTED:
			case MissionInviteStatus.COMPLETED:
				MissionPreview(mission);
				break;
			case MissionInviteStatus.PENDING:
				MissionAccept(mission);
				break;
			}
		}
	}
}
