/*
 * Runs a quickplay matchmaking screen. It shows the user as the home side and a placeholder away
 * side, and reacts to status messages and client callbacks while it looks for a human opponent. If
 * none is found in time, it falls back to a game against a computer player. OnShow registers the
 * status listener and calls ResetMenu, which starts the StartAIGame timer; a match reported
 * through startGame sets matched, so the timer's later check does nothing. Either path ends by
 * scheduling StartGame after gameWaitTime, and OnHide removes the listener and cancels both the
 * timer and any pending StartGame.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Valtelor;

/**
 * The QuickplayLobby class is for searching for and connecting to another AIPlayer for a friendly match.
 */
[RequireComponent(typeof(MessageListener))]
public class QuickplayLobby : MonoBehaviour, FFQuickPlayClientDelegator, IMenuVisibilty
{
    // Inpector Instance Variables
    public UILabel homeLabel;
    /// <summary>
    /// Read from PlayerPrefs in OnShow, and written back under the home-side PlayerPrefs keys when
    /// a computer game starts.
    /// </summary>
    public string homeLeague;
    public UISprite homeLogo;
    public UIButton awayProfile;
    public UILabel awayLabel;
    /// <summary>
    /// Set to a random league in ResetMenu and SetAIPlayer, or to the peer's league in
    /// updateQuickPlayerView.
    /// </summary>
    public string awayLeague;
    public UISprite awayLogo;
    public UIButton backButton;
    public UILabel message;

    // General Instance Variables
    MessageListener messageListener;
    /// <summary>
    /// Set to true only by startGame and cleared by ResetMenu; StartAIGame reads it after its wait
    /// to decide whether a human match has already taken over.
    /// </summary>
    bool matched = false;
    /// <summary>
    /// Built once by LoadPlayers on the first enable and reused after that.
    /// </summary>
    BetterList<AIPlayer> aiPlayers;

    // Constants
    public float aiWaitTime = 30.0f;
    /// <summary>
    /// Delay before StartGame after either kind of match; with the default aiWaitTime of 30, a
    /// computer game begins about 33 seconds after ResetMenu if no human match arrives.
    /// </summary>
    float gameWaitTime = 3.0f;

    public void Awake()
    {
        // Set reference
        messageListener = this.GetComponent<MessageListener>();
    }

    /// <summary>
    /// Handler for the status message registered in OnShow; it maps the status code to a line of
    /// text for the user. Codes 0 and 255 call ResetMenu, which re-enables Back and restarts the
    /// fallback timer from zero; codes 1 to 4 lock Back because a match is under way; any other
    /// code changes nothing.
    /// </summary>
    private void PFStatusUpdate(MessageParams mp)
    {
        int status = mp.GetParameter<int>("status");
        switch(status)
        {
            case 0:
                message.text = "Looking for someone to play against";
                this.ResetMenu();
                break;
            case 1:
                message.text = "Found a potential match, requesting a game";
                backButton.isEnabled = false;
                break;
            case 2:
                message.text = "Received a request, verfiying settings";
                backButton.isEnabled = false;
                break;
            case 3:
                message.text = "Accepted a game, waiting on other player";
                backButton.isEnabled = false;
                break;
            case 4:
                message.text = "Game being initialized";
                backButton.isEnabled = false;
                break;
            case 255:
                message.text = "Sorry something went wrong, reseting";
                this.ResetMenu();
                break;
        }
    }

    /// <summary>
    /// When a client exists, its delegator is pointed at this component, so matchmaking callbacks
    /// such as startGame and updateQuickPlayerView reach this screen.
    /// </summary>
    public void OnEnable()
    {
        //Check for client
        if(SingletonScript<FFPFController>.Instance.client.IsNotNull() == true) 
        {
            //Set client delegator as self
            (SingletonScript<FFPFController>.Instance.client as FFQuickPlayClient).delegator = this;
        }
        
        //Load Players for AI opponent
        if(this.aiPlayers == null)
        {
            // The computer roster is built only on the first enable; later enables keep the
            // existing list.
            this.LoadPlayers();
        }
    }

    /// <summary>
    /// The listener added here is removed in OnHide, so the two must stay paired.
    /// </summary>
    public void OnShow()
    {
        //Set listeners
        this.messageListener.AddMessageAction("Synerex Status", this.PFStatusUpdate);
        
        //Set user as home team
        this.homeLabel.text = PlayerPrefs.GetString("name");
        this.homeLeague = PlayerPrefs.GetString("leagueIndex");
        // The atlas lookup uses the league read just above, so the read has to come first.
        this.homeLogo.atlas = SingletonScript<MascotAtlasHelper>.Instance.GetMascotUIAtlasForLeague(this.homeLeague); 
        this.homeLogo.spriteName = PlayerPrefs.GetString("teamLogo");

        ResetMenu();
    }

    /// <summary>
    /// Returns the away side to a random placeholder and restarts the fallback timer. Stopping by
    /// name before starting keeps only one timer alive when a status message calls this again;
    /// Unity's StopCoroutine(string) only stops coroutines started with the string overload, which
    /// is why both calls use the name.
    /// </summary>
    private void ResetMenu()
    {
        message.text = "Looking for someone to play against"; 
        backButton.isEnabled = true;
        
        //Set Initial Linescore
        this.awayLabel.text = "Random Player";
        this.awayLeague = SingletonScript<MascotAtlasHelper>.Instance.GetRandomLeagueIndex();
        this.awayLogo.atlas = SingletonScript<MascotAtlasHelper>.Instance.GetMascotUIAtlasForLeague(this.awayLeague);
        this.awayLogo.spriteName = SingletonScript<MascotAtlasHelper>.Instance.GetRandomMascotName(this.awayLeague);

        matched = false;
        this.StopCoroutine("StartAIGame");
        this.StartCoroutine("StartAIGame");
    }

    /// <summary>
    /// Undoes what OnShow and startGame set up; without CancelInvoke, a pending StartGame could
    /// still navigate to the game after this screen has closed.
    /// </summary>
    public void OnHide()
    {
        //Remove listener
        this.messageListener.RemoveMessageAction("Synerex Status", this.PFStatusUpdate);

        //Stop ai request
        this.StopCoroutine("StartAIGame");

        //Stop game start
        this.CancelInvoke("StartGame");
    }

    public void OnClickHomeProfile()
    {
        //Navigate to menu
        MenuManager.Navigation.NavigateTo(MenuManager.Navigation.ProfileMenu, true);
    }

    public void OnClickAwayProfile()
    {
        //Navigate to menu
        MenuManager.Navigation.NavigateTo(MenuManager.Navigation.ProfileMenu, true);
    }

    /// <summary>
    /// Target of the delayed Invoke calls; it resets the message handler before switching to the
    /// game menu.
    /// </summary>
    public void StartGame()
    {
        Debug.Log("StartGame");
        SingletonScript<FFMessageHandler>.Instance.resetMessageHandler();
        //Navigate to game menu
        MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[(int)GamePlayManager.CustomMenuKeys.GameMenu], false);
    }

    /// <summary>
    /// Turns matchmaking off before leaving, so no further status messages or matches are handled
    /// for this screen.
    /// </summary>
    public void OnClickBack()
    {
        //Disable synerex
        SingletonScript<FFPFController>.Instance.DisableSynerex();

        //Navigate back
        MenuManager.Navigation.NavigateBack();
    }

    public void peerChangedType(FFQuickPlayClient inSender)
    {
    }

    /// <summary>
    /// Client callback for a confirmed human match. Setting matched stops StartAIGame from
    /// launching a computer game if its wait has not finished yet; the menu change itself waits
    /// gameWaitTime.
    /// </summary>
    public void startGame(FFQuickPlayClient inSender)
    {
        //Don't allow user to leave now
        this.backButton.isEnabled = false;

        //Set flag to true
        matched = true;

        //Start game
        this.Invoke("StartGame", gameWaitTime);
    }

    /// <summary>
    /// Client callback carrying the opponent's profile; it replaces the random placeholder and
    /// locks Back.
    /// </summary>
    public void updateQuickPlayerView(UserProfileData profileData)
    {
        //Don't allow user to leave now
        this.backButton.isEnabled = false;

        //Set away labels to match
        this.awayLabel.text = profileData.pUserName;
        this.awayLeague = profileData.pTeamLeague;
        this.awayLogo.atlas = SingletonScript<MascotAtlasHelper>.Instance.GetMascotUIAtlasForLeague(this.awayLeague);
        this.awayLogo.spriteName = profileData.pTeamLogo;
    }

    /// <summary>
    /// Fallback timer started by ResetMenu. After aiWaitTime, if no human match has set matched, it
    /// turns matchmaking off, picks a computer opponent, and copies both sides into the 1_USER_*
    /// (home) and 2_USER_* (away) PlayerPrefs keys before scheduling StartGame.
    /// </summary>
    IEnumerator StartAIGame()
    {
        //Wait some time
        yield return new WaitForSeconds(aiWaitTime);

        //If no match found
        if(!matched)
        {
            //Disable synerex
            SingletonScript<FFPFController>.Instance.DisableSynerex();
            Debug.Log("StartAIGame");

            //Set user and ai info
            SceneLoader.SetGamePlayToHumanVsAI();
            // Must run before the 2_USER_* writes, because it replaces the away name, league and
            // logo that those keys copy.
            this.SetAIPlayer();
            PlayerPrefs.SetString ("1_USER_NAME", homeLabel.text);
            PlayerPrefs.SetString ("1_USER_LEAGUE", homeLeague);
            PlayerPrefs.SetString ("1_USER_LOGO", homeLogo.spriteName);
            PlayerPrefs.SetString ("2_USER_NAME", awayLabel.text);
            PlayerPrefs.SetString ("2_USER_LEAGUE", awayLeague);
            PlayerPrefs.SetString ("2_USER_LOGO", awayLogo.spriteName);

            //Start Game
            this.Invoke("StartGame", gameWaitTime);
        }
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so with the 50 entries from
    /// LoadPlayers the index runs from 0 to 49. The opponent's league and mascot are picked at
    /// random, independently of the chosen entry; only the name and skill values come from the
    /// entry.
    /// </summary>
    void SetAIPlayer()
    {
        //Pick random ai player
        int index = UnityEngine.Random.Range(0, this.aiPlayers.size);
        AIPlayer player = this.aiPlayers[index];

        //Set ai opponent
        awayLabel.text = player.name;
        awayLeague = SingletonScript<MascotAtlasHelper>.Instance.GetRandomLeagueIndex();
        awayLogo.atlas = SingletonScript<MascotAtlasHelper>.Instance.GetMascotUIAtlasForLeague(awayLeague);
        awayLogo.spriteName = SingletonScript<MascotAtlasHelper>.Instance.GetRandomMascotName(awayLeague);

        //Save ai info
        PlayerPrefs.SetInt("AI_SKILL_LEVEL", player.skill);
        PlayerPrefs.SetFloat("X_RANGE", player.skillX);
        PlayerPrefs.SetFloat("Y_RANGE", player.skillY);
    }

    /// <summary>
    /// Fills a fixed roster of 50 computer opponents; each entry is a name plus three numbers
    /// passed to the AIPlayer constructor, and SetAIPlayer later uses the entry's name, skill,
    /// skillX and skillY.
    /// </summary>
    void LoadPlayers()
    {
        this.aiPlayers = new BetterList<AIPlayer>();
        aiPlayers.Add(new AIPlayer("Camelia",2,0.8f,0.588f));
        aiPlayers.Add(new AIPlayer("Nelson",0,2.8f,0.593f));
        aiPlayers.Add(new AIPlayer("Pattie",1,2.0f,0.573f));
        aiPlayers.Add(new AIPlayer("Leonila",2,1.5f,0.585f));
        aiPlayers.Add(new AIPlayer("Candace",2,0.9f,0.574f));
        aiPlayers.Add(new AIPlayer("Waylon",2,1.9f,0.559f));
        aiPlayers.Add(new AIPlayer("Jaclyn",0,2.5f,0.577f));
        aiPlayers.Add(new AIPlayer("Jazmine",0,2.5f,0.505f));
        aiPlayers.Add(new AIPlayer("Branda",1,1.5f,0.507f));
        aiPlayers.Add(new AIPlayer("Collen",3,0.5f,0.576f));
        aiPlayers.Add(new AIPlayer("Samantha",1,1.1f,0.571f));
        aiPlayers.Add(new AIPlayer("Jesica",3,0.9f,0.551f));
        aiPlayers.Add(new AIPlayer("Janeen",2,1.8f,0.532f));
        aiPlayers.Add(new AIPlayer("Delia",0,2.4f,0.599f));
        aiPlayers.Add(new AIPlayer("Amira",3,0.6f,0.510f));
        aiPlayers.Add(new AIPlayer("Assunta",0,3.0f,0.563f));
        aiPlayers.Add(new AIPlayer("Matt",2,1.0f,0.590f));
        aiPlayers.Add(new AIPlayer("Nereida",0,3.0f,0.572f));
        aiPlayers.Add(new AIPlayer("Jenny",3,0.8f,0.500f));
        aiPlayers.Add(new AIPlayer("Genia",1,2.1f,0.546f));
        aiPlayers.Add(new AIPlayer("Marni",1,1.8f,0.574f));
        aiPlayers.Add(new AIPlayer("Mike",2,1.3f,0.507f));
        aiPlayers.Add(new AIPlayer("Corene",0,2.4f,0.522f));
        aiPlayers.Add(new AIPlayer("Asher",2,1.5f,0.6f));
        aiPlayers.Add(new AIPlayer("Clint",3,0.8f,0.583f));
        aiPlayers.Add(new AIPlayer("Jarod",0,2.9f,0.521f));
        aiPlayers.Add(new AIPlayer("Kenny",3,0.5f,0.507f));
        aiPlayers.Add(new AIPlayer("Pasty",1,1.8f,0.521f));
        aiPlayers.Add(new AIPlayer("Francie",0,2.8f,0.510f));
        aiPlayers.Add(new AIPlayer("Justin",1,2.2f,0.569f));
        aiPlayers.Add(new AIPlayer("Armando",3,0.5f,0.598f));
        aiPlayers.Add(new AIPlayer("Dorcas",2,1.0f,0.528f));
        aiPlayers.Add(new AIPlayer("Fidel",0,2.5f,0.518f));
        aiPlayers.Add(new AIPlayer("Shirley",2,1.3f,0.571f));
        aiPlayers.Add(new AIPlayer("Era",2,1.7f,0.519f));
        aiPlayers.Add(new AIPlayer("Leroy",1,2.6f,0.552f));
        aiPlayers.Add(new AIPlayer("Beth",0,3.0f,0.516f));
        aiPlayers.Add(new AIPlayer("Jack",1,1.9f,0.594f));
        aiPlayers.Add(new AIPlayer("Avril",1,2.4f,0.587f));
        aiPlayers.Add(new AIPlayer("Josh",3,0.6f,0.566f));
        aiPlayers.Add(new AIPlayer("Rob",2,2.5f,0.538f));
        aiPlayers.Add(new AIPlayer("Jc",3,2.7f,0.508f));
        aiPlayers.Add(new AIPlayer("Gwenda",2,1.0f,0.563f));
        aiPlayers.Add(new AIPlayer("Jackson",1,1.9f,0.571f));
        aiPlayers.Add(new AIPlayer("Blanca",0,2.8f,0.562f));
        aiPlayers.Add(new AIPlayer("Dovie",2,1.3f,0.517f));
        aiPlayers.Add(new AIPlayer("Lorene",1,2.1f,0.589f));
        aiPlayers.Add(new AIPlayer("Odell",2,1.2f,0.507f));
        aiPlayers.Add(new AIPlayer("Myrl",0,2.5f,0.594f));
        aiPlayers.Add(new AIPlayer("Chris",1,2.0f,0.502f));
    }
}
