/*
 * Mouse-driven cursor for an isometric map. InitialiseCursor puts it at the world origin, then
 * reads the level limits and the active player's colour from the HUD's CursorController. In each
 * frame the mouse moves, the pointer's world point is floored, clamped to the level and snapped to
 * a staggered tile coordinate, which becomes the cursor's position. Keyboard input and
 * ChangePosition have no effect.
 */
using UnityEngine;
using Dorrilix.Core.Managers;

class IsometricCursor : BaseCursor 
{
    public override void InitialiseCursor()
    {
        cursorGO = gameObject;
        cursorSprite = cursorGO.GetComponent<SpriteRenderer>();

        cursorGO.transform.position = Vector2.zero;
        positionX = Mathf.FloorToInt(cursorGO.transform.position.x);
        positionY = Mathf.FloorToInt(cursorGO.transform.position.y);

        // Element 0 is taken as the x limit and element 1 as the y limit; both are reachable
        // values when clamping.
        int[] levelLimits = HudManager.Instance.CursorController.GetLevelLimits();
        this.limitX = levelLimits[0];
        this.limitY = levelLimits[1];

        string activePlayer = HudManager.Instance.CursorController.GetActivePlayer();
        SetCursorColorByPlayer(activePlayer);
    }

    protected override Point GetPosition()
    {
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
        // Empty
    }

    protected override void MovementInputViaKeyboard()
    {
        // Empty
    }
    
    protected override void MovementInputViaMouse()
    {
        // WorldPosition keeps the unclamped pointer position, so it can lie outside the level
        // while Position stays inside it.
        WorldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        Vector2 selectionLimits = new Vector2(
            Mathf.FloorToInt(WorldPosition.x),
            Mathf.FloorToInt(WorldPosition.y));

        // Horizontal limits
        if (selectionLimits.x < 0)
        {
            selectionLimits.x = 0;
        }
        else if (selectionLimits.x >= limitX)
        {
            selectionLimits.x = limitX;
        }

        // Vertical limits
        if (selectionLimits.y < 0)
        {
            selectionLimits.y = 0;
        }
        else if (selectionLimits.y >= limitY)
        {
            selectionLimits.y = limitY;
        }

        Vector2 newPosition = Projection.SnapVectorToStaggeredCoordinate(selectionLimits);

        cursorGO.transform.position = newPosition;
        positionX = newPosition.x;
        positionY = newPosition.y;
    }   
}
