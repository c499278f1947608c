using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Valtelor.Services.Responses.Games;

/// <summary>A tutorial: pages, each with a title and messages (text and an optional image).</summary>
[Serializable]
public class Tutorial {
    [Serializable]
    public class Message {
        public string text;
        [XmlIgnore]
        public Texture2D image;
    }

    [Serializable]
    public class Page {
        public string title;
        public List<Message> messages = new List<Message>();
    }

    public int id;
    public string name;
    public List<Page> pages = new List<Page>();

    /// <summary>A level's tutorial from the server: one page titled by its name holding its description.</summary>
    public static explicit operator Tutorial(TutorialResponse response) {
        Tutorial tut = new Tutorial();
        tut.id = (int)response.id;
        tut.name = response.getName();
        Page page = new Page();
        page.title = response.getName();
        Message message = new Message();
        message.text = response.getDescription();
        page.messages.Add(message);
        tut.pages.Add(page);
        return tut;
    }
}

/// <summary>The tutorials asset (MenuManager.tutorials, Resources/Settings/TutorialContainer.json) and the on/off switch.</summary>
public class TutorialContainer : ScriptableObject {
    public const string TutorialsEnabledKey = "TUTORIALS_ENABLED";

    public List<Tutorial> tutorials = new List<Tutorial>();

    public static bool AreTutorialsEnabled() {
        return PlayerPrefs.GetInt(TutorialsEnabledKey, 1) != 0;
    }

    public static void SetTutorialsEnabled(bool enabled) {
        PlayerPrefs.SetInt(TutorialsEnabledKey, enabled ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>The tutorial with that id; throws when there is none.</summary>
    public Tutorial GetTutorial(int id) {
        Tutorial tut = tutorials.Find(t => t.id == id);
        if (tut == null)
            throw new ArgumentException("No tutorial with id " + id);
        return tut;
    }
}
