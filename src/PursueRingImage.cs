/*
 * An Image that pushes line width and a UI-scale value into its material's shader every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class PursueRingImage : Image
{
    private float lineWidth;
    public float LineWidth
    {
        get => lineWidth;
        set => lineWidth = value;
    }
   
    private RectTransform rect;
    
    private int lineWidthParam;
    private int scaleUiParam;
    private bool isInit = false;

  
    protected override void Awake()
    {
        // Property IDs are cached once so the per-frame SetFloat calls avoid string lookups.
        lineWidthParam = Shader.PropertyToID("_LineWidth");
        scaleUiParam = Shader.PropertyToID("_ScaleUI");
    }

    protected override void Start()
    {
        base.Start();
        if (!isInit)
        {
            Init();
        }
    }

    private void Init()
    {
        rect = GetComponent<RectTransform>();
        isInit = true;
    }

    public void UpdateMaterialParam()
    {
        if (!isInit)
        {
            Init();
        }
        
        // Writes to the material actually used for rendering, which for a masked graphic may
        // differ from material.
        Material instanceMaterial = GetModifiedMaterial(material);
        
        if (instanceMaterial != null)
        {
            instanceMaterial.SetFloat(lineWidthParam, lineWidth);
            // Example: scale 1 and width 100 give 0.001 * 100 / |1000 - 500| * 100000 = 20.
            instanceMaterial.SetFloat(scaleUiParam, transform.localScale.x/1000 * rect.sizeDelta.x/ Mathf.Abs(rect.sizeDelta.x * 10 - 500) * 100000);
        }
    }

    private void Update()
    {
        UpdateMaterialParam();
    }
}
