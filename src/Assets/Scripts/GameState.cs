/// <summary>
/// Game flow states, including the transitional fade and delay steps.
/// </summary>
public enum GameState { 
    Explore, Battle, Win, Lose, 
    FadeInToExplore,
    FadeOutToNextRoom,
    DelayToExplore,
    FadeOutToReplay
}
