using UnityEngine;

/// <summary>
/// This component moves the DrawnObject attached to this GameObject using the local wind settings.
/// </summary>
public class Component_WindCarried : MonoBehaviour
{
    //Wind
    private static Vector2 k_WindDirection = new Vector2(1, 0);
    /// <summary>
    /// An object dies once its X passes the board's right edge plus 35% of board width. A board
    /// from 0 to 20 removes it past x = 27.
    /// </summary>
    private const float k_killWhenThisFarPastBoardRatio = 0.35f; //set this high to be more certain wind.bg15 is off screen (it's pretty massive).
    
    //Members
    private DrawnObject m_drawnObject;
    private float m_speed;

    //=============================================
    //Functions
    //=============================================
    void Awake()
    {
        // Requires a DrawnObject on the same GameObject. Awake runs before Init, so speed is zero
        // until Init is called.
        m_drawnObject = GetComponent<DrawnObject>();

        //Put object just off screen to the left
        var spawnSlop = GuiManager.GetWorldSpaceRectOfScreenByRatio(-0.30f, 0.75f, -0.10f, 0.45f);
        // Subtracting the object's height lowers the vertical spawn band, so taller objects still
        // land within it.
        var myHeight = (transform.localPosition.y + m_drawnObject.Renderer.bounds.size.y);

        //SetRootPosition() to capture levels that are rotated 90 degrees
        m_drawnObject.SetRootPosition(Globals.Random(spawnSlop.xMin, spawnSlop.xMax), Globals.Random(spawnSlop.yMin - myHeight, spawnSlop.yMax - myHeight));
    }

    public void Init(float speed)
    {
        m_speed = speed;
    }

    void Update()
    {
        if (Game.IsSimulationPaused()) return;

        //Move left to right while idle
        if (m_drawnObject.Idle())
            m_drawnObject.MoveRootPositionAtSpeedInDirection(k_WindDirection, m_speed);

        //DestroyDrawnObject when off screen
        CheckForDeath();
    }

    private void CheckForDeath()
    {
        if (m_drawnObject.X > Singleton<Board>.Instance.m_bounds.max.x + (k_killWhenThisFarPastBoardRatio * Singleton<Board>.Instance.m_bounds.size.x))
            m_drawnObject.DestroyDrawnObject();
    }
}
