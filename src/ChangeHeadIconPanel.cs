/*
 * Lets the player pick, preview and upload a custom head icon. The select button asks the current
 * Android activity to run its openPhones method. ShowImage takes a texture, shows an 80×80 sprite
 * cut from it in the preview, and sets havePic, which also reveals the commit button. Commit
 * encodes the preview texture as PNG and uploads it with the role's name, server id and uid, while
 * reset uploads with no image bytes. Both uploads share one success handler, which shows a tip and
 * calls ShowHeadDIYPic on PlayerMainPanel when that panel exists.
 */
using System;
using Common;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ChangeHeadIconPanel : PanelLogic {
    private Button selectPicBtn;
    private Button commitBtn;
    private Button closeBtn;
    private Button resetBtn;
    private RawImage showImage;
    private Image previewImage;
    private GameObject priviewPic;
    private GameObject kuang;

    private string picPath;

    private bool havePicFlag = false;

    /// <summary>
    /// Setting this property keeps the visibility of the preview image and the commit button in
    /// step with the flag, so commit can only be reached while a preview exists; OnInit must have
    /// found previewImage and commitBtn before it is set.
    /// </summary>
    private bool havePic
    {
        get
        {
            return havePicFlag;
        }
        set
        {
            havePicFlag = value;
            previewImage.gameObject.SetActive(value);
            commitBtn.gameObject.SetActive(value);
        }
    }

    
    #region 初始化ui成员
    public ChangeHeadIconPanel(string name) : base(name) {

    }

    protected override void OnInit()
    {
        // Paths are relative to the panel's root object. These lookups must happen before any
        // handler runs, because the handlers and havePic read these fields.
        closeBtn = Extensions.FindChild<Button>(gameObject, "root/MaskBG/Top/CloseBG/BtnClose");
        selectPicBtn = Extensions.FindChild<Button>(gameObject, "root/MaskBG/Right/SelectPic");
        commitBtn = Extensions.FindChild<Button>(gameObject, "root/MaskBG/Right/Commit");
        resetBtn = Extensions.FindChild<Button>(gameObject, "root/MaskBG/Right/Reset");
        showImage = Extensions.FindChild<RawImage>(gameObject, "root/MaskBG/Left/Mask/Scroll View/Viewport/RawImage");
        previewImage = Extensions.FindChild<Image>(gameObject, "root/MaskBG/Right/PreviewPic/mask/PreviewImage");
        priviewPic = Extensions.FindChild(gameObject,"root/MaskBG/Right/PreviewPic");

        BindButton(closeBtn, HideSelf);
        BindButton(selectPicBtn, OpenPick);
        BindButton(commitBtn, OnClickCommit);
        BindButton(resetBtn,OnResetBtn);

    }
    #endregion

    #region PanelLogic function Entry

    protected override void OnClose(bool pushSelf = true) {
    }

    protected override void OnOpen(params object[] showParams) {

    }
    

    #endregion

    //还原默认
    void OnResetBtn()
    {
        string name = ObjectManager.mRole.Name;
        int serverId = ObjectManager.mRole.serverID;
        string uId = ObjectManager.mRole.mstrUid;
        Action successEvent = OnUpLoadSuccess;

        // Passes null in place of image bytes, so the same role identity is uploaded with no
        // picture, and reuses OnUpLoadSuccess.
        HttpManager.UploadHeadIcon(name,null,serverId,uId,successEvent);
    }

    void OnClickCommit()
    {
        string name = ObjectManager.mRole.Name;
        int serverId = ObjectManager.mRole.serverID;
        string uId = ObjectManager.mRole.mstrUid;
        // Takes the texture behind the sprite set by ShowImage, so the PNG holds the whole source
        // texture, not just the 80×80 region the sprite shows.
        Texture2D tset = previewImage.sprite.texture;
        byte[] texBytes = tset.EncodeToPNG();
        Action successEvent = OnUpLoadSuccess;
        
        HttpManager.UploadHeadIcon(name,texBytes,serverId,uId,successEvent);
    }

    void OnUpLoadSuccess()
    {
        SystemText.ShowMsgTips(TextManager.GetSysString("ChangeHeadIconPanel_HandleSuccess"), PromptType.Style.OK);
        var panel = UIManager.GetPanelScript<PlayerMainPanel>();

        if(panel != null)
        {
            panel.ShowHeadDIYPic();
        }
    }


    /// <summary>
    /// Scales a texture by drawing it as a full-screen quad into a new render texture and reading
    /// the pixels back. RenderTexture.active is reset to null and the temporary render texture
    /// and material are destroyed on return.
    /// </summary>
    public static Texture2D ReSetTextureSize(Texture2D tex, int width, int height)
    {
        // ARGB32 with a 24-bit depth buffer, matching the Texture2D read back below. For example,
        // a 512×512 input with width and height 128 comes back as a 128×128 texture sampled over
        // the whole source.
        RenderTexture renderTex = new RenderTexture(width, height, 24, RenderTextureFormat.ARGB32);
        renderTex.Create();
        Graphics.SetRenderTarget(renderTex); // 激活 renderTex  
        GL.PushMatrix();
        GL.Clear(true, true, Color.clear); // 清除整个 renderTex  
        GL.PopMatrix();
        Material mat = new Material(Shader.Find("Unlit/Transparent"));
        mat.mainTexture = tex;
        Graphics.SetRenderTarget(renderTex); // 激活 renderTex  
        GL.PushMatrix();
        // LoadOrtho maps 0..1 onto the full target, so the quad with texture coordinates 0..1
        // covers every pixel of the new size and stretches the source to fit.
        GL.LoadOrtho();
        mat.SetPass(0);
        // Draw a quad over whole texture, scaling it to new size  
        GL.Begin(GL.QUADS);
        GL.TexCoord2(0, 0);
        GL.Vertex3(0, 0, 0);
        GL.TexCoord2(0, 1);
        GL.Vertex3(0, 1, 0);
        GL.TexCoord2(1, 1);
        GL.Vertex3(1, 1, 0);
        GL.TexCoord2(1, 0);
        GL.Vertex3(1, 0, 0);
        GL.End();
        GL.PopMatrix();
        Texture2D newtex = new Texture2D(renderTex.width, renderTex.height, TextureFormat.ARGB32, false);
        // ReadPixels copies from the active render texture, so it has to be set here before
        // reading; Apply then uploads the read pixels to the GPU copy.
        RenderTexture.active = renderTex;
        newtex.ReadPixels(new Rect(0, 0, newtex.width, newtex.height), 0, 0);
        newtex.Apply();
        RenderTexture.active = null;
        renderTex.Release();
        UnityEngine.Object.Destroy(renderTex);
        UnityEngine.Object.Destroy(mat);
        return newtex;  // return new texture
    }

    /// <summary>
    /// 改变头像
    /// </summary>
    public void ShowImage(Texture2D txt)
    {
        if (previewImage != null)
        {
            Debug.LogFormat("picinfo {0}--{1}",txt.width,txt.height);
            previewImage.gameObject.SetActive(true);
            // The sprite rect is fixed at 80×80 from the bottom-left corner, so the texture must
            // be at least 80 pixels in each direction, and a larger texture shows only that
            // corner.
            var sprite = Sprite.Create(txt,new Rect(0,0,80,80),new Vector2(0.5f,0.5f));
            previewImage.sprite = sprite;
            havePic=true;
        }
        else
        {
            Debug.LogError("showImge is null");
        }
    }

    public void OpenPick()
    {
        // Works only on Android: it fetches UnityPlayer.currentActivity through JNI and invokes a
        // Java method named openPhones on it.
        var main = GetMainActivity();
        main.Call("openPhones");
    }


    private static AndroidJavaObject GetMainActivity()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        return jo;
    }
}
