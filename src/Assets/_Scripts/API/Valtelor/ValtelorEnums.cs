/*
 * Enumerations shared by the Valtelor API code, analytics and peer status. Several are named after
 * server strings, so a member's spelling is part of what is sent or parsed. Only RequestType is a
 * flags set; the rest are plain value lists.
 */
using System;

namespace Valtelor
{
    /// <summary>Kind of a request; APIHandler.BypassRequest holds the kinds that are held back (bitwise).</summary>
    [Flags]
    public enum RequestType
    {
        /// <summary>
        /// None is zero and sets no bit: BypassRequest &amp; None is always 0, and
        /// Enum.HasFlag(None) is always true.
        /// </summary>
        None = 0,
        /// <summary>
        /// Each later kind would need its own power of two (2, 4, ...) for the bitwise test to tell
        /// the kinds apart.
        /// </summary>
        ANALYTICS = 1
    }

    /// <summary>Reason a request failed its validation (APIRequest.Validate).</summary>
    public enum InvalidType
    {
        REQUIRED_VALUE_NULL,
        FIELD_SECONDARY_VALIDATION,
        FIELD_VALIDATION_NULL,
        FIELD_VALIDATION_VALUE
    }

    /// <summary>Analytic tags, sent by name.</summary>
    public enum AnalyticDefinedTags
    {
        /// <summary>
        /// Tags go by name, so App_Started is sent as the text "App_Started" and renaming a member
        /// changes the tag.
        /// </summary>
        App_Started, App_Quit, EnteredBackground, EnteredForeground, GCM_Android_Enabled, GCM_Android_Disabled,
        Logged_Out, Hint_Used, Comments_Viewed,
        Delete_Level_Flag, Delete_Level_Flag_Success, Delete_Level_Flag_Failed, Flag_Level, Flag_Level_Success, Flag_Level_Failed,
        Download_Pack, Download_Pack_Success, Download_Pack_Failed, Pack_Chosen, Group_Previewed,
        Level_Created, Level_Played, Level_Quit, Level_Published, Level_Saved, Level_Liked, Level_Disliked, Level_Completed,
        Level_Previewed, Level_Shared_FB,
        Mission_Accepted, Mission_Played, Mission_Resumed, Mission_Quit, Mission_Liked, Mission_Disliked, Mission_Completed,
        Mission_Previewed, Mission_Comments_Viewed, Mission_Deactivated,
        Purchase_Item, Purchase_Item_Success, Purchase_Item_Failed, Purchase_Tickets, Purchase_Tickets_Success,
        Purchase_Tickets_Failed, Purchase_Pack, Purchase_Pack_Success, Purchase_Pack_Failed,
        TheirProfile_Friends_Viewed, TheirProfile_Friends_Searched, TheirProfile_Levels_Viewed, TheirProfile_Levels_Searched,
        TheirProfile_Viewed
    }

    /// <summary>Status of an account's invite to a mission (server strings).</summary>
    public enum MissionInviteStatus { AVAILABLE, INVITED, PENDING, ACCEPTED, ACTIVE, UPDATED, COMPLETED, QUIT, FAILED, BUY_BACK }

    /// <summary>Account kinds as the server names them in profileInfo.accountType.</summary>
    public enum AccountType { GUEST, AI }

    /// <summary>
    /// Members count up from zero, so EASY is 0 and VERY_HARD is 3 when cast to int.
    /// </summary>
    public enum Difficulty { EASY, MEDIUM, HARD, VERY_HARD }

    public enum AssetStatus { UNFETCHED, START, PENDING, IN_PROGRESS, COMPLETE, BAD_FORMAT, ERROR, FAILED, INVALID }

    public enum CacheDeleteType { COUNT, SIZE }

    public enum SortFields { LEVEL_UPDATED, LEVEL_CREATED }

    /// <summary>
    /// With no members, every value comes from a cast, and (Ownership)0 prints as "0".
    /// </summary>
    public enum Ownership { }

    public enum ResponseGroup { }

    public enum PurchaseType { VALTELOR, IOS, GOOGLE, AMAZON, MAC, WP8 }

    public enum ActionType { DATA }

    public enum CreativeType { CONFIG, AD }

    public enum GameDataSuffix { fs_challenge1 }

    public enum SequenceType { NONE, LINEAR }

    public enum FlagObjectType { NOT_USED }

    public enum TicketObjectType { TICKETS, APPLICATION }

    public enum TicketActionType { PURCHASED, REDEEMED }

    public enum ProfileFilters { PROFILE }

    public enum LeaderboardMode { GLOBAL }

    public enum RankType { POINTS, ACTIONS, CREATIONS }

    public enum LeaderboardSortFields { TOP, TOTAL, TOTAL_COUNT, TOTAL_TIME }

    public enum PermissionsVisibility { PUBLIC }
}

/// <summary>A peer's status, sent to peers by name.</summary>
public enum UserStatus { NONE }
