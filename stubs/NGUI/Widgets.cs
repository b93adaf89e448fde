// Stand-in for NGUI's widgets: plain holders of what the game sets and reads. Nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public float alpha = 1f;
    public int width = 100;
    public int height = 100;
    public int depth;
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}
