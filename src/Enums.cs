/// <summary>
/// Shared enums: reward kinds passed to the ads manager, song statuses, analytics event and screen
/// names, ad stages, income sources, message follow-ups, file-data states, achievement types and
/// statuses, pop-up animations, and how a continued song is paid. AnalyticHelper logs FIRE_EVENT
/// and Click_Impression members by name, for instance fad_click from Click_Impression.click.
/// SONGTYPE values are saved as strings and read back with Enum.Parse, so renaming a member changes
/// event names and stops saved values from parsing.
/// </summary>
public enum VIDEOREWARD { SKIPABLE_ENDGAME, CONTINUE, X2DIAMOND, GETDIAMOND, UNLOCKBALL, UNLOCKSONG, UNLOCKTHEME, CHALLENGE, UPLOADSONG, LUCKY_SPIN }

/// <summary>Stored and compared by name, e.g. item.type == SONGTYPE.PAY.ToString().</summary>
public enum SONGTYPE { LOCK, OPEN, VIDEO, PUSH, HIDE, PAY, NORMAL }

public enum FIRE_EVENT {
    Button_DailyReward, Button_FreeVideo, Button_PlayMySong, Button_Rate_Us, Button_Remove_Ads, Button_Settings,
    Button_Shop, Button_Tips, Change_Language, Facebook_Share, Twitter_Share, Free_Gift_Gameover, Free_Gift_Home,
    Friend_Rank_View, Global_Rank_View, LocalSong_Remove, Song_Details, Song_YouTube, fad_game_cached, fad_game_request
}

public enum LOCATION_NAME {
    LOADING_GAME, HOME, BALL_LIST, ACHIEVEMENT, ACHIEVEMENT_POPUP, SETTINGS, TIPS, SHOP, FREE_GIFT, NEED_DIAMONDS,
    ADS_PURCHASE, CREDIT, LANGUAGE_SELECTION, LEADERBOARD, LUCKY_SPIN, X2Diamond, RATE_US, SONG_DETAILS,
    UNLOCK_PUSH_SONG, DOWNLOAD_SONG, POPUP_CLOSE, GAMEPLAY
}

public enum Click_Impression { request, impression, click, loadfailed, showfailed }

public enum Income_Type { NONE, IAP, VIDEO, VIDEO_X2, ACHIEVEMENT, HOURLY_GIFT, LUCKY_SPIN, DAILY_GIFT, GAMEPLAY }

public enum FREEVIDEO_TYPE { BALL, THEME, SONG, HOURLY }

/// <summary>0 means nothing to do after the message.</summary>
public enum FUNC_MESSAGE { NONE, GO_HOME, GO_GAMEOVER }

public enum FILE_DATA_STATUS { READY, NEED_UPDATE, DOWNLOADING }

public enum AchievementType {
    LOGIN_1ST, FB_SHARE, TWITTER_SHARE, SCORE_100, SCORE_250, SCORE_500, SCORE_1000, STARS_1, STARS_10, STARS_ALL,
    UNLOCK_SONG_5, UNLOCK_SONG_10, UNLOCK_SONG_ALL, UNLOCK_BALL_5, UNLOCK_BALL_10, UNLOCK_BALL_ALL,
    UNLOCK_THEME_2, UNLOCK_THEME_ALL, RETRY_50, RETRY_100, REVIVE_20, REVIVE_50, HIGHEST_SCORE, PERFECT_10
}

/// <summary>0 means no status saved yet.</summary>
public enum AchievementStatus { NONE, LOCK, UNLOCK, RECEIVED }

/// <summary>FADE pop-ups only fade their background in and out.</summary>
public enum PopUpAnimate { SCALE, AUTO, FADE }

public enum SONG_PLAY_COST { RewardVideo, Diamond }
