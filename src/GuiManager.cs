/*
 * Provides static UI helpers and a per-frame driver for in-level UI. While the game is in a level,
 * Update moves the score label toward the level's points by a fraction of the gap each frame.
 * After SwapToBonusPointSoundAndVFX, it plays a bonus sound on each tick until a frame finds
 * nothing to change. The ErrorMessage overloads either queue developer messages for OnGUI to draw
 * or pass them to Crashlytics; because IsErrorPopupEnabled returns false, the Crashlytics path is
 * the one taken. The UI root and its camera are found once and cached in static fields. The
 * remaining helpers convert between screen, UI and world positions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;
using LevelConfigs;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;

public class GuiManager : Singleton<GuiManager>
{
	public const string k_SortingLayer_UI = "Screen UI";
	public const string k_SortingLayer_Default = "Default";
	
    /// <summary>
    /// Cached by the UIRoot getter. A destroyed Unity object compares equal to null, so the getter
    /// searches again once the cached root has been destroyed.
    /// </summary>
    private static GameObject s_uiRoot;
    private static Camera m_uiCamera;
    
    /// <summary>
    /// Divisor of the remaining gap in UpdateUINumberIncrementally. Each tick moves the label by
    /// gap/25, but at least 1, so the label eases toward its target rather than arriving in a set
    /// number of ticks.
    /// </summary>
    private const int k_numUINumberSteps = 25;
    /// <summary>
    /// Divisor used instead when the target is at or below the label's value, so a drop moves half
    /// the remaining gap per tick.
    /// </summary>
    private const int k_numUINumberStepsForNegativeDeltas = 2;
    /// <summary>
    /// Set by SwapToBonusPointSoundAndVFX and cleared by Update_Points on the first frame the score
    /// label doesn't change, including frames with no current level.
    /// </summary>
    private static bool s_currentlyTickingBonusPoints = false;
	
	/// <summary>
	/// 1/720 per axis, the UI root's scale: one UI root unit (gui pixel) is 1/720 of a world unit.
	/// </summary>
	public static Vector3 k_NGUI_UIRootScale = new Vector3( 0.001388889f, 0.001388889f, 1f );
	
	/// <summary>
	/// Returning false sends every ErrorMessage call to Crashlytics, makes Message do nothing and
	/// keeps MessageQueue empty.
	/// </summary>
	private static bool IsErrorPopupEnabled()
	{
		return false;
	}

	/// <summary>
	/// Shows a message with one button on top of the popups already showing.
	/// </summary>
	public static void ShowModal_1Button( string title, string body, string buttonText = null, bool buttonSfx = false )
	{
		PopupManager.Show( ModalGeneric1ButtonDefinition.Presets.Simple1Button( title, body, buttonText, buttonSfx ), PopupAdditionMode.STACK );
	}

	/// <summary>
	/// Shows a message with one button about an object, on top of the popups already showing; the
	/// callback runs when the button is pressed.
	/// </summary>
	public static void ShowModal_1Button( string title, string body, string buttonText, bool buttonSfx, string focalObjectId, bool showRays, Action onConfirm )
	{
		PopupManager.Show( ModalGeneric1ButtonDefinition.Presets.Simple1Button( title, body, buttonText, buttonSfx, MatchObjectDefinition.Definitions[focalObjectId], showRays, onConfirm ), PopupAdditionMode.STACK );
	}

	/// <summary>
	/// Asks a question with a confirm and a cancel button, on top of the popups already showing.
	/// </summary>
	public static void ShowModal_2Button( string title, string body, string confirmText, string cancelText, Action onConfirm, Action onCancel = null, Action onClose = null, bool buttonSfx = false )
	{
		PopupManager.Show( ModalGeneric2ButtonDefinition.Presets.Simple2Button( title, body, confirmText, cancelText, onConfirm, onCancel, onClose, buttonSfx ), PopupAdditionMode.STACK );
	}

	public static bool Aspect16x9 { get { return GameLoader.UseAspect16x9; } }
	public static bool Aspect4x3 { get { return GameLoader.UseAspect4x3; } }
	public static float DPI { get { return Screen.dpi; } }

	/// <summary>
	/// Searches the scene with FindObjectOfType on first use and caches the result. While the scene
	/// has no UIRoot, nothing is cached, so every call searches again, logs an error and returns
	/// null.
	/// </summary>
	public static GameObject UIRoot
	{
		get
		{
			if( s_uiRoot == null ) 
			{
				UIRoot root = (UIRoot)FindObjectOfType(typeof(UIRoot));
				if( root != null )
				{
					s_uiRoot = root.gameObject;
				}
				if( s_uiRoot == null )
				{
					Debug.LogError( "An instance of UIRoot is needed in the scene, but there is none." );
				}
			}
			return s_uiRoot;
		}
	}
    
    /// <summary>
    /// Takes the first Camera found on the UI root or its children and caches it.
    /// GetComponentInChildren checks the root object itself too.
    /// </summary>
    public static Camera UICamera
    {
        get
        {
            if( m_uiCamera == null )
            {
                m_uiCamera = UIRoot.GetComponentInChildren<Camera>();
                if( m_uiCamera == null )
                {
                    Debug.LogError( "An instance of Camera under UIRoot is needed in the scene, but there is none." );
                }
            }
            return m_uiCamera;
        }
    }
	
    /// <summary>
    /// Developer messages waiting for OnGUI. Only the head is shown, and the Okay button removes
    /// it.
    /// </summary>
    static Queue<DevMessage> MessageQueue = new Queue<DevMessage>();
	/// <summary>
	/// Cleared by the Disable Errors button. Nothing in this class sets it back to true, so the
	/// message box stays hidden for the rest of the session.
	/// </summary>
	private static bool s_errorsEnabled = true;
    
    /// <summary>
    /// Unity calls OnGUI for every GUI event, so the message box is laid out and its buttons are
    /// checked several times a frame.
    /// </summary>
    void OnGUI()
    {
        ShowAnyMessages();
    }
    
    void Update()
    { 
        if( Game.GameState == GameStateID.InLevel )
        {
            Update_InLevelUI();
        }
    }

    void Update_InLevelUI()
    {
        Update_Points();
    }
    
    /// <summary>
    /// Runs once per frame while in a level. A frame that changes the label plays the bonus sound
    /// if bonus mode is on; a frame with no change ends bonus mode.
    /// </summary>
    void Update_Points()
    {
        // Score Points
        bool pointsUpdated = false;
        if ( Game.Instance.CurrentLevel != null )
        {
            // Returns false when the label is already at the level's points or its text fails to
            // parse, which also ends bonus mode.
            pointsUpdated = UpdateUINumberIncrementally( Singleton<InLevel_UIEventHandler>.Instance.ScoreLabel_PointsAmount, Game.Instance.CurrentLevel.Points, "Points" );
        }

        if ( pointsUpdated )
        {
            if ( s_currentlyTickingBonusPoints )
            {
                // Places the sound where the fly target appears on screen, mapped from UI space
                // into the main camera's world space.
                Vector3 worldPosition = GetWorldPositionOfGUI( Singleton<InLevel_UIEventHandler>.Instance.ScorePointsFlyTarget.gameObject );
                Singleton<AudioManager>.Instance.PlayAt( Singleton<AudioManager>.Instance.SFX_Points_MeterTickUp_Bonus, worldPosition, 1.0f );
            }
        }
        else
        {
            s_currentlyTickingBonusPoints = false;
        }
    }
    
    public void SwapToBonusPointSoundAndVFX()
    {
        s_currentlyTickingBonusPoints = true;
    }
    
    /// <summary>
    /// Example with the flag set: label "1,000" and target 400 gives 400 ≤ 1000, so the divisor
    /// becomes 2 and this tick moves the label by 300, to 700. A parse failure here reports an
    /// error and returns false before the other overload parses the label again.
    /// </summary>
    public bool UpdateUINumberIncrementally( UILabel numberLabel, int targetAmount, string nameOfLabelDebug, bool decreaseStepsForNegativeDeltas)
    {
        int numberOfSteps = k_numUINumberSteps;
        
        if ( decreaseStepsForNegativeDeltas )
        {
            int labelValue = 0;
            if ( int.TryParse( numberLabel.text, NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out labelValue ) == false )
            {
                ErrorMessage( "Error trying to convert " + nameOfLabelDebug + " number label to an int: " + numberLabel.text );
                return false;
            }

            if ( targetAmount <= labelValue )
            {
                numberOfSteps = k_numUINumberStepsForNegativeDeltas;
            }
        }
        
        return UpdateUINumberIncrementally( numberLabel, targetAmount, nameOfLabelDebug, numberOfSteps );
    }
    
    public bool UpdateUINumberIncrementally( UILabel numberLabel, int targetAmount, string nameOfLabelDebug)
    {
        return UpdateUINumberIncrementally( numberLabel, targetAmount, nameOfLabelDebug, k_numUINumberSteps );
    }
    
    /// <summary>
    /// The label's text is the only state: the current value is parsed back from it on each call.
    /// Text that isn't an integer with optional thousands separators stops the count and reports an
    /// error on every call. numberOfSteps must be non-zero, or the division throws.
    /// </summary>
    public bool UpdateUINumberIncrementally( UILabel numberLabel, int targetAmount, string nameOfLabelDebug, int numberOfSteps )
    {
        string currentValue = numberLabel.text;
        int quantityInLabelValue = 0;
        if ( int.TryParse( currentValue, NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out quantityInLabelValue ) == false )
        {
            ErrorMessage( "Error trying to convert " + nameOfLabelDebug + " number label to an int: " + currentValue );
            return false;
        }          
        else if ( targetAmount == quantityInLabelValue )
        {
            // Exit Early
            return false;
        }
        else
        {
            int difference = targetAmount - quantityInLabelValue;
            int direction = difference < 0 ? -1 : 1;
            difference = Math.Abs( difference );
            
            // Example: label "1,000" and target 1,100 give a difference of 100 and 100/25 = 4, so
            // the label becomes "1,004". Once the gap is under 25 the step is clamped to 1, so the
            // last stretch counts one per call.
            int adjustAmount = difference / numberOfSteps;
            if ( adjustAmount == 0 )
            {
                adjustAmount = 1;
            }
            // The direction is applied after the clamp, so a falling count also moves by at least
            // 1.
            adjustAmount *= direction;
            
            quantityInLabelValue += adjustAmount;
            // Formats with the invariant culture, as the label is parsed above, whatever the
            // device's group separator.
            numberLabel.text = string.Format(CultureInfo.InvariantCulture, "{0:n0}", quantityInLabelValue);
            return true;
        }
    }
    
    void ShowAnyMessages()
    {
        if ( ( MessageQueue.Count == 0 )
		|| ( s_errorsEnabled == false ) )
        {
            return;
        }
        
        // The 2x scale doubles the area too: the 500x400 area at (100,100) covers 1000x800 screen
        // pixels starting at (200,200).
        GUI.matrix = Matrix4x4.TRS(new Vector3(0f,0f,0f), Quaternion.identity, new Vector3(2f,2f,1f));
        GUILayout.BeginArea(new Rect(100f, 100f, 500f, 400f));
        // Okay is checked before the text is drawn, so after a dequeue the next message, if any,
        // appears in the same pass.
        if ( GUILayout.Button("Okay") )
        {
            MessageQueue.Dequeue();
        }
        
        if (MessageQueue.Count > 0)
        {
            GUILayout.TextArea(MessageQueue.Peek().Message);
        }
		if ( GUILayout.Button("Disable Errors" ) )
		{
			s_errorsEnabled = false;
		}
        GUILayout.EndArea();
    }
    
    public static void Message(string message)
    {
        if ( IsErrorPopupEnabled() )
        {
            ErrorMessage( message, false );
        }
    }
    
    public static void ErrorMessage(string message)
    {
        if ( IsErrorPopupEnabled() )
        {
            ErrorMessage(message, true);
        }
        else
        {
            Fabric.Crashlytics.Crashlytics.Log(message);
        }
    }
    
    public static void ErrorMessage(string message, bool showTrace)
    {
        if ( IsErrorPopupEnabled() )
        {
            DevMessage errorMessage = new DevMessage(message, showTrace);
            EnqueueMessage(errorMessage);
            Debug.LogError(errorMessage.Message);
        }
        else
        {
            Fabric.Crashlytics.Crashlytics.Log(message);
        }
    }
    
    /// <summary>
    /// With popups off, the exception goes to Crashlytics as a custom exception named after its
    /// type, with its message and stack trace.
    /// </summary>
    public static void ErrorMessage(Exception e)
    {
        if ( IsErrorPopupEnabled() )
        {
            DevMessage errorMessage = new DevMessage(e);
            EnqueueMessage(errorMessage);
            Debug.LogError(errorMessage.Message);
        }
        else
        {
            Fabric.Crashlytics.Crashlytics.RecordCustomException( e.GetType().Name, e.Message, e.StackTrace );
        }
    }
    
    /// <summary>
    /// The extra message text is used only on the popup path; Crashlytics receives just the
    /// exception.
    /// </summary>
    public static void ErrorMessage(Exception e, string message)
    {
        if ( IsErrorPopupEnabled() )
        {
            Debug.LogException(e);
            Debug.LogError(message);
            DevMessage errorMessage = new DevMessage(e, message);
            EnqueueMessage(errorMessage);
        }
        else
        {
            Fabric.Crashlytics.Crashlytics.RecordCustomException( e.GetType().Name, e.Message, e.StackTrace );
        }
    }
    
    /// <summary>
    /// Skips a message that DevMessage.Equals matches against one already queued, so a repeated
    /// error shows once until it is dismissed.
    /// </summary>
    static void EnqueueMessage( DevMessage message )
    {
        if ( IsErrorPopupEnabled() )
        {
            foreach ( DevMessage activeMessage in MessageQueue )
            {
                if ( activeMessage.Equals( message ) )
                {
                    return;
                }
            }
            MessageQueue.Enqueue(message);
        }
    }
    
    /// <summary>
    /// Anchors all four edges to the target at relative positions 0 and 1, each pushed 5 units
    /// outward so the sprite overlaps the target's edges. ResetAnchors followed by UpdateAnchors
    /// applies the new anchors right away.
    /// </summary>
    public static void StretchBackdropSpriteAcrossScreen( UISprite backdrop, Transform transformToAnchorTo )
    {
        backdrop.leftAnchor.target = transformToAnchorTo;
        backdrop.rightAnchor.target = transformToAnchorTo;
        backdrop.topAnchor.target = transformToAnchorTo;
        backdrop.bottomAnchor.target = transformToAnchorTo;
        backdrop.leftAnchor.Set( 0.0f, -5.0f );
        backdrop.rightAnchor.Set( 1.0f, 5.0f );
        backdrop.topAnchor.Set( 1.0f, 5.0f );
        backdrop.bottomAnchor.Set( 0.0f, -5.0f );
        backdrop.ResetAnchors();
        backdrop.UpdateAnchors();
    }
    
    /// <summary>
    /// Ratios are fractions of Screen.width and Screen.height, truncated to whole pixels. Example
    /// on 1920x1080 with ratios 0.25, 0.5, 0.75 and 1: the start is (480,540) and the size is
    /// 960x540.
    /// </summary>
    public static Rect GetScreenSpaceRectByRatio( float ratioStartX, float ratioStartY, float ratioEndX, float ratioEndY )
    {
        int startPixelX = (int)(Screen.width * ratioStartX);
        int startPixelY = (int)(Screen.height * ratioStartY);
        
        int pixelWidth = (int)((ratioEndX - ratioStartX) * Screen.width);
        int pixelHeight = (int)((ratioEndY - ratioStartY) * Screen.height);
        
        return new Rect( startPixelX, startPixelY, pixelWidth, pixelHeight );
    }
    
    public static Vector3 GetScreenCenterInWorldSpace()
    {
        return CameraManager.Camera.ScreenToWorldPoint( new Vector3( Screen.width / 2f, Screen.height / 2f, 0f ) );
    }
    
    public static Vector3 GetScreenCenterInScreenSpace()
    {
        return new Vector3( Screen.width / 2f, Screen.height / 2f, 0f );
    }
    
    /// <summary>
    /// The start point comes from the screen rect's (xMin, yMax) corner and the end point from
    /// (xMax, yMin), so the height is end y minus start y. That height is negative whenever world y
    /// rises with screen y.
    /// </summary>
    public static Rect GetWorldSpaceRectOfScreenByRatio( float ratioStartX, float ratioStartY, float ratioEndX, float ratioEndY )
    {
        Rect screenRect = GetScreenSpaceRectByRatio( ratioStartX, ratioStartY, ratioEndX, ratioEndY );
        Vector3 worldPointStart = CameraManager.Camera.ScreenToWorldPoint( new Vector3( screenRect.xMin, screenRect.yMax, 0 ) );
        Vector3 worldPointEnd = CameraManager.Camera.ScreenToWorldPoint( new Vector3( screenRect.xMax, screenRect.yMin, 0 ) );
        return new Rect( worldPointStart.x, worldPointStart.y, worldPointEnd.x - worldPointStart.x, worldPointEnd.y - worldPointStart.y );
    }
    
    /// <summary>
    /// Centres a rect of the given size. A size larger than the screen is pinned to 0 instead of
    /// going negative. Example: 1920x1080 with 800x600 gives left 560 and top 240.
    /// </summary>
    public static Rect GetScreenSpaceRectOfSize( int pixelWidth, int pixelHeight )
    {
        int top = ( Screen.height - pixelHeight ) / 2;
        int left = ( Screen.width - pixelWidth ) / 2;
        
        if ( top < 0 ) { top = 0; }
        if ( left < 0 ) { left = 0; }
        
        return new Rect( left, top, pixelWidth, pixelHeight );
    }
    
    /// <summary>
    /// Maps a UI object's position into the main camera's world: UI world to screen through the UI
    /// camera, then screen to world through CameraManager.Camera. The depth is the z that
    /// WorldToScreenPoint returns.
    /// </summary>
    public static Vector3 GetWorldPositionOfGUI( GameObject GuiObject )
    {
        return CameraManager.Camera.ScreenToWorldPoint ( UICamera.WorldToScreenPoint( GuiObject.transform.position ));
    }

    /// <summary>
    /// Example: 720 gui pixels scale to 720 × 1/720 = 1 world unit along x, and the result is that
    /// unit's width on screen.
    /// </summary>
    public static float GuiPixelsToScreenPixels( int guiPixels )
    {
        // Scaled by the ui root node to world units, then the gui camera, world -> screen
        Vector3 resPoint = UICamera.WorldToScreenPoint( new Vector3( guiPixels * k_NGUI_UIRootScale.x, 0, 0 ) );
        // Less where the world origin lands on screen, so the camera's offset drops out and only
        // the length is left.
        float screenPixels = resPoint.x - UICamera.WorldToScreenPoint( Vector3.zero ).x;
        return screenPixels;
    }

    /// <summary>
    /// Same mapping as GetWorldPositionOfGUI, but into the world of the UI VFX camera.
    /// </summary>
    public static Vector3 GetUIParticleWorldSpacePositionOfGUI(GameObject GuiObject)
    {
        return CameraManager.UIVFX_Camera.ScreenToWorldPoint(UICamera.WorldToScreenPoint(GuiObject.transform.position));
    }
}
