namespace BrataRen.MergeDragons.Components
{
    /// <summary>
    /// The screen transition under the name that some screens give it.
    /// </summary>
    public class Component_NGUI_UITransition : global::Component_NGUI_UITransition
    {
    }
}
