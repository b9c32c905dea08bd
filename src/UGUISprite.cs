/*
 * Shows a named sprite from a SpriteAtlas on this GameObject's Image, adding an Image if none
 * exists. Setting atlas or spriteName looks the name up in the atlas, stores the sprite with the
 * atlas material, and sets the pivot. The name is reapplied whenever the atlas changes.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UGUISprite : MonoBehaviour
{
    private Image mImage;

    private Sprite mSprite
    {
        get
        {
            if (mImage == null)
            {
                mImage = this.gameObject.GetOrAddComponent<Image>();
            }
            return mImage.sprite;
        }
        set
        {
            if (mImage == null)
            {
                mImage = this.gameObject.GetOrAddComponent<Image>();
            }

            mImage.sprite = value;
            // The atlas material is copied on every sprite assignment, so the atlas must be set
            // before a sprite is stored.
            mImage.material = atlas.alphaChanelMaterial;
            mImage.enabled = true;
        }
    }

    [HideInInspector]
    [SerializeField]
    private SpriteAtlas mAtlas;
    public SpriteAtlas atlas
    {
        get { return mAtlas; }
        set
        {
            if (mAtlas != value)
            {                
                mAtlas = value;

                // If the material changed, but the texture stayed the same, update the dimensions and sprites
                if (string.IsNullOrEmpty(mSpriteName) && mAtlas != null && mAtlas.spriteMap.Count > 0
                    && mSprite != null && HasSprite(mSprite.name))
                {
                    SetAtlasSprite(mAtlas.spriteMap[mSprite.name]);
                    mSpriteName = mSprite.name;
                }

                // Re-enable the spriteName property
                if (!string.IsNullOrEmpty(mSpriteName))
                {
                    string sprite = mSpriteName;
                    // Clearing the field and going through the spriteName setter repeats the
                    // lookup against the new atlas.
                    mSpriteName = "";
                    spriteName = sprite;
                }
            }
        }
    }

    //设置Atlas上Sprite
    private void SetAtlasSprite(Sprite sp)
    {
        if (sp != null)
        {
            mSprite = sp;
            mSpriteName = mSprite.name;
        }
        else
        {
            // With a null sprite, the name of the replaced sprite is kept while the Image is
            // cleared.
            mSpriteName = mSprite != null ? mSprite.name : string.Empty;
            mSprite = sp;
        }
    }

    [SerializeField]
    [HideInInspector]
    private string mSpriteName;
    public string spriteName
    {
        get
        {
            return mSpriteName;
        }
        set
        {
            if (string.IsNullOrEmpty(value))
            {
                if (string.IsNullOrEmpty(mSpriteName)) return;
                mSprite = null;
                mSpriteName = string.Empty;
            }
            else if (mAtlas != null)
            {
                mSpriteName = value;

                mSprite = mAtlas.GetSprite(mSpriteName);
                if (mSprite == null)
                {
                    LogSystem.LogWarning("当前图集不存在名字为" + mSpriteName + "的图片");
                }
                else
                {
                     // mImage was set up by the mSprite assignment above. The pixel pivot becomes
                     // a normalized one: a 100x50 rect with pivot (50, 25) gives (0.5, 0.5).
                     mImage.rectTransform.pivot =
                      new Vector2(mSprite.pivot.x / mSprite.rect.width, mSprite.pivot.y / mSprite.rect.height);
                }
            }
        }
    }   

    public bool HasSprite(string nameStr)
    {
        return mAtlas != null && mAtlas.GetSprite(nameStr) != null;
    }

    public void setSpriteGrey(bool isGrey)
    {
        if (mImage == null)
        {
            mImage = this.gameObject.GetOrAddComponent<Image>();
        }

        // True sets a white tint with zero alpha, hiding the image; false restores opaque white.
        mImage.color = isGrey ? new Color(1, 1, 1, 0) : new Color(1, 1, 1, 1);
    }

    //设置Image的颜色，可以用来实现透明度改变的功能
    public void SetImageColor(Color color)
    {
        if (mImage == null)
        {
            mImage = this.gameObject.GetOrAddComponent<Image>();
        }
        mImage.color = color;
    }
}
