/// <summary>
/// Declares byte-backed easing and curve-shape enums, a leaderboard constant and the kinds of music
/// tree node.
/// </summary>
public enum Ease : byte
{
    Linear,
    EaseIn,
    EaseOut,
    EaseInOut,
}
public enum Graph : byte
{
    Pow,
    Sqrt,
    Circle,
}

/** Google Constants **/
public static class GPGSIds {
    public const string leaderboard_best_score = "LEADERBOARD_ID_PLACEHOLDER";
}

public enum MusicNodeType
{
    Root,
    Folder,
    Music
}
