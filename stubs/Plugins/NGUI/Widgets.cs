// Stand-in for NGUI's widgets (Tasharen NGUI 3.x): they hold the state the game sets and reads
// (texts, colours, sprites, textures, depth, size); nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public int depth;
    public int width = 100;
    public int height = 100;
    public Color color = Color.white;
}

public class UILabel : UIWidget
{
    public string text = "";
    public int fontSize = 16;
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIButton : MonoBehaviour
{
    public bool isEnabled = true;   // a disabled button ignores presses (the game only reads and sets it)
    public string normalSprite;
}

// A sprite atlas: its material (texture) and an optional replacement atlas it defers to.
public class UIAtlas : MonoBehaviour
{
    public UIAtlas replacement;
    Material material;

    public Material spriteMaterial
    {
        get { return replacement != null ? replacement.spriteMaterial : material; }
        set { if (replacement != null) replacement.spriteMaterial = value; else material = value; }
    }
}
