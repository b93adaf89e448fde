/*
 * Groups references to six UI panels as public fields for other code to reach.
 */
using UnityEngine;

public class UIPanelManager : Singleton<UIPanelManager> 
{
    public UIPanel HUDPanel;
    public UIPanel ModalPanel;
    public UIPanel ObjectInfoBarPanel;
    public UIPanel TomeTipPanel;
    public UIPanel ShopPanel;
    public UIPanel PremiumPanel;
}
