/*
 * Builds a small debug panel that deactivates a scene object whose name is typed into an input
 * field. Create instantiates the panel prefab under the root canvas and attaches this component.
 * Awake then wires the panel's hide button to OnClickHide, which reads the input field's text and
 * looks the object up with GameObject.Find. Each child element is reached through a lazily cached
 * property: the first read searches the panel's children by name or calls GetComponent, and later
 * reads return the stored reference.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using TMPro;

/// <summary>
/// Expects to sit on a panel whose descendants are named hide, Text, InputField and Placeholder,
/// since every cc property resolves through those names.
/// </summary>
public class CheatingNodeDebugger : MonoBehaviour 
{
    /// <summary>
    /// Backing fields for the cc properties below. Each group holds one UI element's GameObject,
    /// Transform and components, and all stay empty until their property is first read.
    /// </summary>
    private GameObject mCheatingNodeDebugger;
    private Transform mCheatingNodeDebuggerTransform;
    private RectTransform mCheatingNodeDebugger_RectTransform;
    private CanvasRenderer mCheatingNodeDebugger_CanvasRenderer;
    private Image mCheatingNodeDebugger_Image;
    
    private GameObject mhide;
    private Transform mhideTransform;
    private RectTransform mhide_RectTransform;
    private CanvasRenderer mhide_CanvasRenderer;
    private Image mhide_Image;
    private Button mhide_Button;
    
    private GameObject mText;
    private Transform mTextTransform;
    private RectTransform mText_RectTransform;
    private CanvasRenderer mText_CanvasRenderer;
    private Text mText_Text;
    
    private GameObject mInputField;
    private Transform mInputFieldTransform;
    private RectTransform mInputField_RectTransform;
    private CanvasRenderer mInputField_CanvasRenderer;
    private Image mInputField_Image;
    private InputField mInputField_InputField;
    
    private GameObject mPlaceholder;
    private Transform mPlaceholderTransform;
    private RectTransform mPlaceholder_RectTransform;
    private CanvasRenderer mPlaceholder_CanvasRenderer;
    private Text mPlaceholder_Text;
    
    public GameObject ccCheatingNodeDebugger
    {
        get
        {
            // Unity's overloaded bool test treats a destroyed object as false, so a dead reference
            // is replaced. For the root this simply yields the component's own GameObject.
            if (!mCheatingNodeDebugger)
            {
                mCheatingNodeDebugger = gameObject;
            }
            return mCheatingNodeDebugger;
        }
    }
    
    public Transform ccCheatingNodeDebuggerTransform
    {
        get
        {
            if (!mCheatingNodeDebuggerTransform)
            {
                mCheatingNodeDebuggerTransform = ccCheatingNodeDebugger.transform;
            }
            return mCheatingNodeDebuggerTransform;
        }
    }
    
    public RectTransform ccCheatingNodeDebugger_RectTransform
    {
        get
        {
            // Component caches compare with Unity's overloaded ==, so if GetComponent found
            // nothing, the lookup runs again on every read rather than caching the absence.
            if (mCheatingNodeDebugger_RectTransform == null)
            {
                mCheatingNodeDebugger_RectTransform = ccCheatingNodeDebugger.GetComponent<RectTransform>();
            }
            return mCheatingNodeDebugger_RectTransform;
        }
    }
    
    public CanvasRenderer ccCheatingNodeDebugger_CanvasRenderer
    {
        get
        {
            if (mCheatingNodeDebugger_CanvasRenderer == null)
            {
                mCheatingNodeDebugger_CanvasRenderer = ccCheatingNodeDebugger.GetComponent<CanvasRenderer>();
            }
            return mCheatingNodeDebugger_CanvasRenderer;
        }
    }
    
    public Image ccCheatingNodeDebugger_Image
    {
        get
        {
            if (mCheatingNodeDebugger_Image == null)
            {
                mCheatingNodeDebugger_Image = ccCheatingNodeDebugger.GetComponent<Image>();
            }
            return mCheatingNodeDebugger_Image;
        }
    }
    
    public GameObject cchide
    {
        get
        {
            if (!mhide)
            {
                // The Transform, RectTransform, Image and Button properties for this element all
                // go through this property, so each of them depends on this name search finding
                // the hide child.
                mhide = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "hide");
            }
            return mhide;
        }
    }
    
    public Transform cchideTransform
    {
        get
        {
            if (!mhideTransform)
            {
                mhideTransform = cchide.transform;
            }
            return mhideTransform;
        }
    }
    
    public RectTransform cchide_RectTransform
    {
        get
        {
            if (mhide_RectTransform == null)
            {
                mhide_RectTransform = cchide.GetComponent<RectTransform>();
            }
            return mhide_RectTransform;
        }
    }
    
    public CanvasRenderer cchide_CanvasRenderer
    {
        get
        {
            if (mhide_CanvasRenderer == null)
            {
                mhide_CanvasRenderer = cchide.GetComponent<CanvasRenderer>();
            }
            return mhide_CanvasRenderer;
        }
    }
    
    public Image cchide_Image
    {
        get
        {
            if (mhide_Image == null)
            {
                mhide_Image = cchide.GetComponent<Image>();
            }
            return mhide_Image;
        }
    }
    
    /// <summary>
    /// Awake reads this to attach the click listener, so the prefab's hide child must carry a
    /// Button; otherwise GetComponent yields null and Awake throws when it touches onClick.
    /// </summary>
    public Button cchide_Button
    {
        get
        {
            if (mhide_Button == null)
            {
                mhide_Button = cchide.GetComponent<Button>();
            }
            return mhide_Button;
        }
    }
    
    public GameObject ccText
    {
        get
        {
            if (!mText)
            {
                mText = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "Text");
            }
            return mText;
        }
    }
    
    public Transform ccTextTransform
    {
        get
        {
            if (!mTextTransform)
            {
                mTextTransform = ccText.transform;
            }
            return mTextTransform;
        }
    }
    
    public RectTransform ccText_RectTransform
    {
        get
        {
            if (mText_RectTransform == null)
            {
                mText_RectTransform = ccText.GetComponent<RectTransform>();
            }
            return mText_RectTransform;
        }
    }
    
    public CanvasRenderer ccText_CanvasRenderer
    {
        get
        {
            if (mText_CanvasRenderer == null)
            {
                mText_CanvasRenderer = ccText.GetComponent<CanvasRenderer>();
            }
            return mText_CanvasRenderer;
        }
    }
    
    public Text ccText_Text
    {
        get
        {
            if (mText_Text == null)
            {
                mText_Text = ccText.GetComponent<Text>();
            }
            return mText_Text;
        }
    }
    
    public GameObject ccInputField
    {
        get
        {
            if (!mInputField)
            {
                // OnClickHide reads the typed name through ccInputField_InputField, which resolves
                // through this lookup.
                mInputField = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "InputField");
            }
            return mInputField;
        }
    }
    
    public Transform ccInputFieldTransform
    {
        get
        {
            if (!mInputFieldTransform)
            {
                mInputFieldTransform = ccInputField.transform;
            }
            return mInputFieldTransform;
        }
    }
    
    public RectTransform ccInputField_RectTransform
    {
        get
        {
            if (mInputField_RectTransform == null)
            {
                mInputField_RectTransform = ccInputField.GetComponent<RectTransform>();
            }
            return mInputField_RectTransform;
        }
    }
    
    public CanvasRenderer ccInputField_CanvasRenderer
    {
        get
        {
            if (mInputField_CanvasRenderer == null)
            {
                mInputField_CanvasRenderer = ccInputField.GetComponent<CanvasRenderer>();
            }
            return mInputField_CanvasRenderer;
        }
    }
    
    public Image ccInputField_Image
    {
        get
        {
            if (mInputField_Image == null)
            {
                mInputField_Image = ccInputField.GetComponent<Image>();
            }
            return mInputField_Image;
        }
    }
    
    public InputField ccInputField_InputField
    {
        get
        {
            if (mInputField_InputField == null)
            {
                mInputField_InputField = ccInputField.GetComponent<InputField>();
            }
            return mInputField_InputField;
        }
    }
    
    public GameObject ccPlaceholder
    {
        get
        {
            if (!mPlaceholder)
            {
                // The search starts from the panel root, not from under ccInputField, so this
                // resolves by name across the whole panel hierarchy.
                mPlaceholder = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "Placeholder");
            }
            return mPlaceholder;
        }
    }
    
    public Transform ccPlaceholderTransform
    {
        get
        {
            if (!mPlaceholderTransform)
            {
                mPlaceholderTransform = ccPlaceholder.transform;
            }
            return mPlaceholderTransform;
        }
    }
    
    public RectTransform ccPlaceholder_RectTransform
    {
        get
        {
            if (mPlaceholder_RectTransform == null)
            {
                mPlaceholder_RectTransform = ccPlaceholder.GetComponent<RectTransform>();
            }
            return mPlaceholder_RectTransform;
        }
    }
    
    public CanvasRenderer ccPlaceholder_CanvasRenderer
    {
        get
        {
            if (mPlaceholder_CanvasRenderer == null)
            {
                mPlaceholder_CanvasRenderer = ccPlaceholder.GetComponent<CanvasRenderer>();
            }
            return mPlaceholder_CanvasRenderer;
        }
    }
    
    public Text ccPlaceholder_Text
    {
        get
        {
            if (mPlaceholder_Text == null)
            {
                mPlaceholder_Text = ccPlaceholder.GetComponent<Text>();
            }
            return mPlaceholder_Text;
        }
    }
    
    
    /// <summary>
    /// Each call instantiates a fresh copy of the prefab at this path under YHUtils.RootCanvas and
    /// adds this component, so two calls yield two independent panels.
    /// </summary>
    public static void Create()
    {
        // AddComponent runs Awake immediately when the new object is active, so the hide button is
        // wired before Create returns.
        YHUtils.Instantiate("UI/Prefabs/CheatingNodeDebugger",YHUtils.RootCanvas.transform).AddComponent<CheatingNodeDebugger>();
    }

    private void Awake()
    {
        // Registered once per component instance, so one click calls OnClickHide once.
        cchide_Button.onClick.AddListener(OnClickHide);
    }

    void OnClickHide()
    {
        // GameObject.Find matches only active objects, either by name or by a slash-separated
        // hierarchy path. With duplicate names it returns one of them. For example, typing Player
        // hides one active object called Player; a second click with the same text then finds
        // another active Player, if any remains.
        GameObject node = GameObject.Find(ccInputField_InputField.text);
        // Find returns null when nothing matches, so an unknown name does nothing. This panel only
        // deactivates: a hidden object can no longer be found by Find, so typing its name again
        // has no effect.
        node?.SetActive(false);
    }
}
