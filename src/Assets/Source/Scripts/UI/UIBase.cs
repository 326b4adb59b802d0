/*
 * Base for UI components that wrap a root element. Initialize stores the root and runs the
 * overridable Init once. Show, Hide and Toggle enable or disable the root and notify subclasses
 * through Toggled. SetPlayer caches the skater and its input.
 */
using UnityEngine;

public class UIBase : MonoBehaviour
{
    protected bool isInitialized = false;
    internal UIElement rootElement;

    protected Skater skater;
    protected PlayerInput playerInput;

    void Awake()
    {
    }
	
    public void Initialize(UIElement root)
    {
        // Later calls are ignored, so the first root element is kept.
        if (isInitialized)
        {
            return;
        }

        rootElement = root;

        Init();

        isInitialized = true;
    }

    public virtual void Init()
    {
    }

    public virtual void Toggled(bool on)
    {
    }

    public bool IsActive()
    {
        if (rootElement == null)
        {
            return false;
        }
        return rootElement.enabled;
    }

    public void Show()
    {
        Toggle(true);
    }

    public void Hide()
    {
        Toggle(false);
    }

    public void Toggle(bool on)
    {
        // Without a root, Toggled is not called, so subclasses only hear about changes that
        // actually happened.
        if (rootElement == null)
        {
	        return;
        }

        rootElement.enabled = on;
        Toggled(on);
    }

    public void SetPlayer(Skater s)
    {
        skater = s;

        if (skater != null)
        {
            playerInput = s.GetComponent<PlayerInput>();
        }
    }
}
