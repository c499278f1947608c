/*
 * Runs the tournament side of peer matchmaking. sendSettingsToHost packs this device's tournament,
 * match, participant and profile details into a dictionary under the "matchSettingMsg" selector.
 * matchSettingMsg reads the same keys from a peer, disconnects and rejects any peer whose mode,
 * tournament or match differs, and pairs with a participant whose account id equals the expected
 * opponent. On pairing it picks host or client by comparing account ids, stores both players'
 * details as game-play variables and starts the reconnection manager. m_Settings must be set
 * before matching, or every peer is refused.
 */
using System;
using System.Collections.Generic;

using P31RestKit;

using Valtelor;

using Synerex;

public sealed class FFTournamentPeer : FFClientPeer
{
	/// <summary>
	/// Dictionary keys written by sendSettingsToHost and read back by matchSettings and
	/// matchSettingMsg, so both sides must use the same strings.
	/// </summary>
	const string TAG = "FFTournamentPeer";
	const string TOURNAMENT_ID = "Tournament ID";
	const string MATCH_ID = "Match ID";
	const string OPPONENT_ID = "Opponent ID";
	const string PARTICIPANT = "Participant";

	private BaseTournamentSettings m_Settings;
	/// <summary>
	/// When true this device only watches: it sends PARTICIPANT 0 and no opponent id, so peers
	/// never pair with it as a player.
	/// </summary>
	private bool m_IsViewing;

	// Constructs
	public FFTournamentPeer(BaseTournamentSettings settings, bool viewing)
	{
		m_Settings = settings;
		m_IsViewing = viewing;
	}

	protected override void initAction()
	{
		base.initAction();
		// Records the tournament player type after the base setup so later code reading storage
		// sees this peer's mode.
		FFUtility.SaveMultiplayerTypeToStorage(FFMPlayerType.kFFTournamentPlayer);
	}

	protected override void activatePeerAction()
	{
		FFPFController.Instance.activateTournament(m_Settings);
	}

	/// <summary>
	/// Returns true only when the peer's mode is the tournament player and its tournament and match
	/// ids equal this peer's settings; a missing key makes the Dictionary indexer throw instead of
	/// returning false.
	/// </summary>
	protected override bool matchSettings(Dictionary<string, object> gameSettings)
	{
		if (Extensions.IsNull(gameSettings))
		{
			return false;
		}

		if (Extensions.IsNull(m_Settings))
		{
			Synerex.Log.t(TAG, "Settings are not set while trying to matchmake.");
			return false;
		}

		FFMPlayerType playerType = (FFMPlayerType)Convert.ToInt32(gameSettings["MP_GAME_MODE"]);
		if (playerType != FFMPlayerType.kFFTournamentPlayer)
		{
			Synerex.Log.t(TAG, "Can not match with any player type other than tournament player");
			return false;
		}

		// The ids arrive as strings because sendSettingsToHost sends them with ToString, so
		// Convert parses them here; for example "42" gives 42.
		Int64 tournamentId = Convert.ToInt64(gameSettings[TOURNAMENT_ID]);
		if (m_Settings.TournamentId != tournamentId)
		{
			return false;
		}

		Int64 matchId = Convert.ToInt64(gameSettings[MATCH_ID]);
		if (m_Settings.MatchId != matchId)
		{
			return false;
		}

		return true;
	}

	protected override void sendSettingsToHost(string peerId)
	{
		Dictionary<string, object> matchData = new Dictionary<string, object>();
		matchData[TOURNAMENT_ID] = m_Settings.TournamentId.ToString();
		matchData[MATCH_ID] = m_Settings.MatchId.ToString();
		// Sent as 1 or 0 rather than a bool; the receiver turns it back with Convert.ToBoolean, so
		// 1 reads as true.
		matchData[PARTICIPANT] = m_IsViewing ? 0 : 1;

		if (!m_IsViewing)
		{
			UserProfile profile = MenuManager.Instance.profiles.currentProfile;
			// The sender's own account id goes out under OPPONENT_ID, because the receiver checks
			// it against the opponent id in its own settings.
			matchData[OPPONENT_ID] = profile.accountId.ToString();
		}

		matchData["PEER_NAME"] = GetDisplayName();
		matchData["PEER_LEAGUE"] = GetLeague();
		matchData["PEER_LOGO"] = GetLogo();
		matchData["MP_GAME_MODE"] = (int)FFMPlayerType.kFFTournamentPlayer;

		PFPortableData pfmsg = PFPortableData.PortableData();
		pfmsg.AddItem(matchData);

		FFMessage message = new FFMessage();
		message.messageData = pfmsg;
		message.peerID = peerId;
		// The selector string is the name of the receiving override, matchSettingMsg.
		message.selector = "matchSettingMsg";
		FFPFController.Instance.sendMessage(message);
	}

	protected override void matchSettingMsg(PFPortableData data, string peerId)
	{
		// If the first item is not a dictionary, matchData is null and matchSettings returns
		// false, so the peer is disconnected.
		Dictionary<string, object> matchData = data.Items[0] as Dictionary<string, object>;

		bool settingsMatch = matchSettings(matchData);
		if (!settingsMatch)
		{
			UnityEngine.Debug.LogWarning("Disconnecting peer - Tournament Settings do not match with peer: " + peerId);
			FFPFController.Instance.disconnectWithPeer(peerId);

			// Marks this device free to match again after dropping the peer; only a peer seen
			// while connected is added to rejectedPeers.
			PFNetworkScript.Instance.Available = true;

			if (peerState == PFPeerState.kPFPeerStateConnected)
				rejectedPeers.Add(peerId);

			return;
		}

		bool isParticipant = Convert.ToBoolean(matchData[PARTICIPANT]);
		// A viewer passes the settings check but is not paired; nothing further happens for it.
		if (isParticipant)
		{
			Int64 opponentId = Convert.ToInt64(matchData[OPPONENT_ID]);
			if (opponentId == m_Settings.OpponentId)
			{
				// Only the first matching participant is paired; once the reconnection manager
				// holds a peer id, later ones are logged and ignored.
				if (FFReConnectionMgr.Instance.connectedPeerId == null)
				{
					// get local user values
					string otherUserName = GetDisplayName();
					string otherUserLeague = GetLeague();
					string otherUserLogo = GetLogo();

					// get other user values
					string thisUserName = (string)matchData["PEER_NAME"];

					string thisUserLeague;
					if (matchData.ContainsKey("PEER_LEAGUE"))
					{
						thisUserLeague = (string)matchData["PEER_LEAGUE"];
					}
					else
					{
						// Falls back to a random league when the peer sent none; PEER_NAME and
						// PEER_LOGO have no fallback and throw if missing.
						thisUserLeague = MascotAtlasHelper.Instance.GetRandomLeagueIndex();
					}

					string thisUserLogo = (string)matchData["PEER_LOGO"];

					// Note, at this point the thisUser must have already launched the game and is now being pinged by otherUser.
					Int64 thisUserId = opponentId;
					Int64 otherUserId = MenuManager.Instance.profiles.currentProfile.accountId;

					UserProfileData thisUser = new UserProfileData(thisUserName, thisUserLeague, thisUserLogo);
					// The larger account id hosts. Example: local id 500, peer id 300 gives host,
					// with the local details in the 1_ slots. Each side compares its own id with
					// the other's, so two peers running this code take opposite roles unless the
					// ids are equal, and the 1_ slots always hold the host.
					if (otherUserId > thisUserId)
					{
						// We will be the host
						Synerex.Log.t(TAG, "Starting as host");

						FFUtility.SetGamePlayHost(true);
						FFUtility.SetGamePlayStringVar("1_USER_NAME", otherUserName);
						FFUtility.SetGamePlayStringVar("1_USER_LEAGUE", otherUserLeague);
						FFUtility.SetGamePlayStringVar("1_USER_LOGO", otherUserLogo);
						FFUtility.SetGamePlayStringVar("1_USER_ID", otherUserId.ToString());

						FFUtility.SetGamePlayStringVar("2_USER_NAME", thisUserName);
						FFUtility.SetGamePlayStringVar("2_USER_LEAGUE", thisUserLeague);
						FFUtility.SetGamePlayStringVar("2_USER_LOGO", thisUserLogo);
						FFUtility.SetGamePlayStringVar("2_USER_ID", thisUserId.ToString());
					}
					else
					{
						// We will be the client
						Synerex.Log.t(TAG, "Starting as client");

						FFUtility.SetGamePlayHost(false);
						FFUtility.SetGamePlayStringVar("2_USER_NAME", otherUserName);
						FFUtility.SetGamePlayStringVar("2_USER_LEAGUE", otherUserLeague);
						FFUtility.SetGamePlayStringVar("2_USER_LOGO", otherUserLogo);
						FFUtility.SetGamePlayStringVar("2_USER_ID", otherUserId.ToString());

						FFUtility.SetGamePlayStringVar("1_USER_NAME", thisUserName);
						FFUtility.SetGamePlayStringVar("1_USER_LEAGUE", thisUserLeague);
						FFUtility.SetGamePlayStringVar("1_USER_LOGO", thisUserLogo);
						FFUtility.SetGamePlayStringVar("1_USER_ID", thisUserId.ToString());
					}

					if (Extensions.IsNotNull(delegator))
					{
						// The delegator receives the remote player's profile, not the local one.
						delegator.activeProfile(thisUser);
					}
					else
					{
						Synerex.Log.t(TAG, "No delegator set");
					}

					// The reconnection manager is started with this peer before the game-start
					// coroutine is run on it.
					FFReConnectionMgr.Instance.startReconnectionMgrWithPeer(peerId);
					FFReConnectionMgr.Instance.StartCoroutine(peerStartedGame(peerId));
				}
				else
				{
					Synerex.Log.t(TAG, "Couldn't make match because a user is already set.");
				}
			}
			else
			{
				// Warn that the user trying to connect is not the same as the opponent id in the match
				Synerex.Log.t(TAG, "User ({0}) claimed they were a participant but their id does not match", (string)matchData["PEER_NAME"]);
			}
		}
	}

	private string GetDisplayName()
	{
		// The name comes from the menu's current profile, while league and logo below come from
		// the controller's active profile.
		return MenuManager.Instance.profiles.currentProfile.profileInfo.getDisplay();
	}

	private string GetLeague()
	{
		UserProfileData activeProfile = FFPFController.Instance.GetActiveProfile();
		return activeProfile.pTeamLeague;
	}

	private string GetLogo()
	{
		UserProfileData activeProfile = FFPFController.Instance.GetActiveProfile();
		return activeProfile.pTeamLogo;
	}
}
