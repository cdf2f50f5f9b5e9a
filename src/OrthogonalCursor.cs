/*
 * Moves a cursor sprite one grid cell at a time, kept between 0 and the level limits taken from
 * the HUD manager's cursor controller, and driven by keyboard buttons, the mouse or a gamepad
 * stick. Each input method moves the game object's transform, then copies its floored coordinates
 * into positionX and positionY, which GetPosition reports. InitialiseCursor sets the cursor object
 * and limits that the other methods rely on. Input is read through Rewired for the player the
 * controller reports as active at initialisation.
 */
using UnityEngine;
using Rewired;

/// <summary>
/// Attach this to a game object with a sprite renderer. This script will act as a movable cursor, and a sprite to represent it, on the screen.
/// </summary>
public class OrthogonalCursor : BaseCursor
{
    /// <summary>
    /// Initialises the cursor to the default state.
    /// </summary>
    public override void InitialiseCursor()
    {
        // A zero cooldown lets the first stick push move at once.
        joystickCooldownTime = 0;
        cursorGO = this.gameObject;
        cursorSprite = cursorGO.GetComponent<SpriteRenderer>();
        // Starts at the origin, so the first cell is 0,0.
        cursorGO.transform.position = Vector2.zero;
        positionX = Mathf.FloorToInt(cursorGO.transform.position.x);
        positionY = Mathf.FloorToInt(cursorGO.transform.position.y);
        // Index 0 is the highest x cell and index 1 the highest y cell; both are inclusive, since
        // moves may land on them.
        int[] levelLimits = Singleton<Dorrilix.Core.Managers.HudManager>.Instance.CursorController.GetLevelLimits();
        limitX = levelLimits[0];
        limitY = levelLimits[1];
        var activePlayer = Singleton<Dorrilix.Core.Managers.HudManager>.Instance.CursorController.GetActivePlayer();
        // Any value other than "P1" selects P2.
        controllingPlayer = activePlayer == "P1" ? PlayerType.P1 : PlayerType.P2;
        SetCursorColorByPlayer(activePlayer);
    }

    protected override Point GetPosition()
    {
        // Flooring maps a fractional position to its cell, so 2.7 becomes cell 2.
        return new Point(Mathf.FloorToInt(positionX), Mathf.FloorToInt(positionY));
    }

    protected override Point GetPreviousPosition()
    {
        return new Point(Mathf.FloorToInt(previousPositionX), Mathf.FloorToInt(previousPositionY));
    }

    public override void ChangePosition(Point newPosition)
    {
        ChangePosition(newPosition.x, newPosition.y);
    }

    public override void ChangePosition(float newPositionX, float newPositionY)
    {
        // Clamps to 0..limit inclusive: with limitX 9, -3 becomes 0 and 12 becomes 9; fractional
        // values inside the range are kept as given.
        if (newPositionX <= 0)
            newPositionX = 0;
        if (newPositionX >= limitX)
            newPositionX = limitX;
        if (newPositionY <= 0)
            newPositionY = 0;
        if (newPositionY >= limitY)
            newPositionY = limitY;
        positionX = newPositionX;
        positionY = newPositionY;
        cursorGO.gameObject.transform.position = new Vector2(newPositionX, newPositionY);
    }

    protected override void MovementInputViaKeyboard()
    {
        var player = GetPlayerInput();

        // The else-if chain allows at most one step per frame, with left winning over right, up
        // and down when several buttons go down together.
        if (player.GetButtonDown("MoveLeft") && cursorGO.transform.position.x > 0)
        {
            cursorGO.transform.position = new Vector2(cursorGO.transform.position.x - 1, cursorGO.transform.position.y);
        }
        else if (player.GetButtonDown("MoveRight") && cursorGO.transform.position.x < limitX)
        {
            cursorGO.transform.position = new Vector2(cursorGO.transform.position.x + 1, cursorGO.transform.position.y);
        }
        else if (player.GetButtonDown("MoveUp") && cursorGO.transform.position.y < limitY)
        {
            cursorGO.transform.position = new Vector2(cursorGO.transform.position.x, cursorGO.transform.position.y + 1);
        }
        else if (player.GetButtonDown("MoveDown") && cursorGO.transform.position.y > 0)
        {
            cursorGO.transform.position = new Vector2(cursorGO.transform.position.x, cursorGO.transform.position.y - 1);
        }

        // Resyncs the stored cell from the transform whether or not it moved.
        positionX = Mathf.FloorToInt(cursorGO.transform.position.x);
        positionY = Mathf.FloorToInt(cursorGO.transform.position.y);
    }

    protected override void MovementInputViaMouse()
    {
        WorldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // Flooring picks the cell holding the pointer: 3.6,-0.2 gives 3,-1, which the clamp below
        // raises to 3,0.
        Vector2 mousePos = new Vector2(Mathf.Floor(WorldPosition.x), Mathf.Floor(WorldPosition.y));
        if (mousePos.x < 0)
            mousePos.x = 0;
        else if (mousePos.x >= limitX)
            mousePos.x = limitX;
        if (mousePos.y < 0)
            mousePos.y = 0;
        else if (mousePos.y >= limitY)
            mousePos.y = limitY;
        cursorGO.transform.position = mousePos;
        positionX = (int) mousePos.x;
        positionY = (int) mousePos.y;
    }

    protected override void MovementInputViaGamepad()
    {
        var player = GetPlayerInput();

        float joystickDeadZone = 0.2f;
        // Stick values within 0.2 of centre are ignored. A step sets joystickCooldownTime to
        // JoystickMinCooldown, which blocks the later checks in this call while it stays above
        // zero; a push against an edge sets no cooldown.
        if (player.GetAxis("MoveHorizontal") < -joystickDeadZone && joystickCooldownTime <= 0)
        {
            if (cursorGO.transform.position.x > 0)
            {
                cursorGO.transform.position = new Vector2(cursorGO.transform.position.x - 1, cursorGO.transform.position.y);
                joystickCooldownTime = JoystickMinCooldown;
            }
        }
        if (player.GetAxis("MoveHorizontal") > joystickDeadZone && joystickCooldownTime <= 0)
        {
            if (cursorGO.transform.position.x < limitX)
            {
                cursorGO.transform.position = new Vector2(cursorGO.transform.position.x + 1, cursorGO.transform.position.y);
                joystickCooldownTime = JoystickMinCooldown;
            }
        }
        if (player.GetAxis("MoveVertical") > joystickDeadZone && joystickCooldownTime <= 0)
        {
            if (cursorGO.transform.position.y < limitY)
            {
                cursorGO.transform.position = new Vector2(cursorGO.transform.position.x, cursorGO.transform.position.y + 1);
                joystickCooldownTime = JoystickMinCooldown;
            }
        }
        if (player.GetAxis("MoveVertical") < -joystickDeadZone && joystickCooldownTime <= 0)
        {
            if (cursorGO.transform.position.y > 0)
            {
                cursorGO.transform.position = new Vector2(cursorGO.transform.position.x, cursorGO.transform.position.y - 1);
                joystickCooldownTime = JoystickMinCooldown;
            }
        }

        positionX = Mathf.FloorToInt(cursorGO.transform.position.x);
        positionY = Mathf.FloorToInt(cursorGO.transform.position.y);
    }

    /// <summary>
    /// Gets the Player input instance responsible for this cursor.
    /// </summary>
    /// <returns>The player input instance.</returns>
    private Player GetPlayerInput()
    {
        // The player enum is cast to its integer value and used as the Rewired player id.
        return ReInput.players.GetPlayer((int)controllingPlayer);
    }      
}
