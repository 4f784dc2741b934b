/*
 * Switches a model's materials between their own shader and the built-in Transparent/Diffuse
 * shader, and fades their alpha. The constructor captures the first SkinnedMeshRenderer under the
 * object, which must exist, along with every child MeshRenderer, the children's colors and the
 * original shader. ChangeToShader pushes one shader to the skinned materials, the child renderers
 * and an optional companion set by SetCompanion. IncreaseDecreaseAlpha moves alpha one step per
 * call and reports when it hits 0 or 1. At 1 it switches back to the original shader.
 */
using UnityEngine;

public class ShaderTools {

    protected SkinnedMeshRenderer sk;
    protected MeshRenderer[] childObj;
    protected Color[] childColor;
    protected MeshRenderer companion;
    private GameEnums.ModelShader actualShader;
    protected Material[] lstMat;
    protected Shader originalShader;
    protected Shader transparentShader;
    private bool originalShaderApplied;
    private Color color;
    private Color originalColor;
    private GameObject gameObject;
    private bool childrenMesh;


    //--- constructor
    public ShaderTools(GameObject gameObject, 
                       bool visible, 
                       bool childrenMesh = false)
    {
        this.gameObject = gameObject;
        color = new Color(1,1,1,1);
        
        // GetComponentInChildren also checks the object itself, and the first match is the only
        // skinned renderer managed.
        sk = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();

        childObj = gameObject.GetComponentsInChildren<MeshRenderer>();

        actualShader = GameEnums.ModelShader.OriginalDiffuse;
        originalShader = sk.GetComponent<Renderer>().material.shader;
        sk.GetComponent<Renderer>().material.color = color;

        // This array is read once here, and it is the set that ChangeToShader and
        // IncreaseDecreaseAlpha later update.
        lstMat = sk.GetComponent<Renderer>().materials;

        this.Alpha = 1.0f;

        // Shader.Find returns null when the shader is not included in the build.
        transparentShader = Shader.Find("Transparent/Diffuse");


        originalShaderApplied = true;

        originalColor = color;

        // An invisible start switches to the transparent shader with alpha 0, so positive steps
        // from IncreaseDecreaseAlpha fade the model in from nothing.
        if (visible == false)
        {
            ChangeToShader(GameEnums.ModelShader.TransparentDiffuse);
            Color c = new Color();
            c.a = 0.0f;
            c.r = 1.0f;
            c.g = 1.0f;
            c.b = 1.0f;

            sk.GetComponent<Renderer>().material.color = c;
            color = c;
        }

        // Each child's starting color is saved so that later fades keep the child's RGB and change
        // only its alpha.
        if (childObj.Length > 0)
        {
            childColor = new Color[childObj.Length];
            for (int i = 0; i < childObj.Length; i++) {

                childColor[i] = childObj[i].GetComponent<Renderer>().material.color;
                childObj[i].GetComponent<Renderer>().material.color = new Color(1,1,1, this.Alpha);
            }
        }
   }


    //--- properties
    public float Alpha
    {
        get { return sk.GetComponent<Renderer>().material.color.a; }
        set {
            float a = value;
            if (a < 0) 
            {
                a = 0.0f;
            }
            else if (a > 1.0)
            {
                a = 1.0f;
            }
        }
    }

    public string ShaderName
    {
        get { return actualShader.ToString(); }
    }
    //--- public methods
    public void SetCompanion(GameObject gameObject) 
    {
        companion = gameObject.GetComponentInChildren<MeshRenderer>();
    }

    public void ChangeToShader(GameEnums.ModelShader op)
    {
        Shader shader = new Shader();

        switch (op)
        {
            case GameEnums.ModelShader.OriginalDiffuse:
                shader = originalShader;
                actualShader = GameEnums.ModelShader.OriginalDiffuse;
                break;
            case GameEnums.ModelShader.TransparentDiffuse:
                shader = transparentShader;
                actualShader = GameEnums.ModelShader.TransparentDiffuse;
                break;
            default:
                break;
        }

        foreach (Material mat in lstMat) {
            mat.shader = shader;
        }

        if (childObj.Length > 0) {
            for (int i = 0; i < childObj.Length; i++) {
                childObj[i].GetComponent<Renderer>().material.shader = shader;
            }
        }

        if (companion != null)
        {
            companion.GetComponent<Renderer>().material.shader = shader;
        }
    }

    /// <summary>
    /// This writes the shared color field, so the next IncreaseDecreaseAlpha continues from this
    /// alpha. That call still resets RGB to originalColor.
    /// </summary>
    public void SetNewColorAttributes(GameObject obj, 
                                      float red, 
                                      float green, 
                                      float blue, 
                                      float alpha)
    {
        color.r = red;
        color.g = green;
        color.b = blue;
        color.a = alpha;

        obj.GetComponent<Renderer>().material.color = color;
    }

    //--- returns if the alpha is still between 0 and 1
    public bool IncreaseDecreaseAlpha(float value)
    {
        bool moreChanges = true;

        // Fading needs the transparent shader, so it is applied before the first step.
        if (actualShader != GameEnums.ModelShader.TransparentDiffuse)
        {
            this.ChangeToShader(GameEnums.ModelShader.TransparentDiffuse);
        }

        // RGB always comes from originalColor, which the constructor sets to white, and only alpha
        // accumulates. For example, a step of 0.25 from 0 gives 0.25, 0.5, 0.75 and then 1.0. At
        // 1.0 the original shader is restored and the call returns false.
        color.r = originalColor.r;
        color.g = originalColor.g;
        color.b = originalColor.b;
        color.a += value;

        // Reaching either bound clamps alpha and returns false so callers stop stepping. At 0 the
        // transparent shader stays on.
        if (color.a <= 0)
        {
            color.a = 0;
            moreChanges = false;
        }

        if (color.a >= 1)
        {
            color.a = 1.0f;
            this.ChangeToShader(GameEnums.ModelShader.OriginalDiffuse);
            moreChanges = false;
        }

        foreach(Material mat in lstMat) {
            mat.color = color;
        }


        if (childObj.Length > 0) {
            for (int i = 0; i < childObj.Length; i++) {
                this.Alpha = this.Alpha + value;

                childObj[i].GetComponent<Renderer>().material.color = new Color(childColor[i].r,
                                                                                childColor[i].g,
                                                                                childColor[i].b,
                                                                                this.Alpha);
                
            }
        }
        
        if (companion != null)
        {
            companion.GetComponent<Renderer>().material.color = color;
        }

        return moreChanges;
    }

    /// <summary>
    /// Acts as a toggle. A transparent model returns to the original shader, while an opaque one
    /// takes one fading step down because a positive alpha is negated first.
    /// </summary>
    public void SwapShader(float alpha)
    {
        if (this.actualShader == GameEnums.ModelShader.TransparentDiffuse)
        {
            this.Alpha = 1.0f;
            ChangeToShader(GameEnums.ModelShader.OriginalDiffuse);
        }
        else
        {
            if (alpha > 0)
                alpha *= -1;
            this.IncreaseDecreaseAlpha(alpha);
        }
    }

}
