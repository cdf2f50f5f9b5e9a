/*
 * Shared singleton flags that describe the battle's current phase, which UI mode is open and which
 * animations are playing; NewTurn clears the per-turn phase and UI flags.
 */
using UnityEngine;

public class GameState : Singleton<GameState>
{
    public bool isGamePaused;
    public bool battleStarted;
    public bool aiPlaying;
    public bool playerFinishedMovementPhase;
    public bool playerFinishedSkillPhase;

    public bool unitUsingActionsMenu;
    public bool unitUsingMovementArea;
    public bool unitUsingSkillArea;
    public bool playerUsingQuitMenu;

    public bool playingUnitMovementAnim;
    public bool playingUnitSkillAnim;
    public bool playingUnitReceivingDamageAnime;
    public bool playingUnitKOAnim;

    /// <summary>
    /// Pause, battle, AI and animation flags are left as they are, so only the turn's own progress
    /// and open UI mode are reset.
    /// </summary>
    public void NewTurn()
    {
        playerFinishedMovementPhase = false;
        playerFinishedSkillPhase = false;
        unitUsingActionsMenu = false;
        unitUsingMovementArea = false;
        unitUsingSkillArea = false;
    }
}
