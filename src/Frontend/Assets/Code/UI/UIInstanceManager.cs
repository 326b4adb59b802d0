using System;
using UnityEngine;

///<summary>
/// Loads the template UIElements of each template group from an asset
/// and keeps an instantiated copy of its hierarchy, so elements can be looked up by instance id.
///</summary>
public static class UIInstanceManager {
	public const string TEMPLATE_UI_FOLDER = "UI/TemplateUI";
	public const string TEMPLATE_UI_NAME = "UI/TemplateUI/TemplateUI";

	static UIElement[] templateRoots = null;
	static public bool InitRuntimeTemplateManager(int templateGroupIdx, AssetBundle fromBundle = null) {
		if (templateRoots == null) {
			if (UIOptions.instance.templateUIs.Count > 0) {
				templateRoots = new UIElement[UIOptions.instance.templateUIs.Count];
			} else {
				templateRoots = new UIElement[1];
			}
		}

		string templateUIToLoad = TEMPLATE_UI_NAME;
		if (templateGroupIdx >= 0 && templateGroupIdx < UIOptions.instance.templateUIs.Count) {
			templateUIToLoad = TEMPLATE_UI_FOLDER + "/" + UIOptions.instance.templateUIs [templateGroupIdx];
		} else {
			templateGroupIdx = 0;
		}

		if (templateRoots [templateGroupIdx] != null) {
			return true;//do not reinit if there already is one.
		}

		if (UIOptions.instance.useAssetUILoading) {
			string templatePath = "/" + templateUIToLoad;
			templatePath = templatePath.Trim(new char[]{'/'});
			templateRoots[templateGroupIdx] = Util.ResourcesLoad(templatePath, typeof(UIElement)) as UIElement;

            if ((templateRoots[templateGroupIdx] == null) && (UISystem.instance.simulateWeb == false)) {
				templatePath = "Assets/base/UI/" + templateUIToLoad + ".asset";
				templatePath = templatePath.Trim(new char[]{'/'});
				templateRoots[templateGroupIdx] = UnityEngine.Resources.LoadAssetAtPath(templatePath, typeof(UIElement)) as UIElement;
            }
			if (templateRoots [templateGroupIdx] != null) {
				//make copies as this UIElement template can be altered and does not need to be saved in the scriptable object .asset file.
				templateRoots [templateGroupIdx] = UIElement.InstantiateHierarchy (templateRoots [templateGroupIdx].root);
			}
		} else {
			Util.DebugLogError("This project has runtime Json disabled.");
		}
		return true;
	}



	public static String GetElementName(int instanceId, int templateGroupId) {
		if (templateRoots[templateGroupId] != null && templateRoots [templateGroupId].children != null) {
			for (int i = 0; i < templateRoots[templateGroupId].children.Length; i++) {
				if (templateRoots[templateGroupId].children [i].id == instanceId) {
					string elementName = templateRoots[templateGroupId].children [i].name;
					if (!String.IsNullOrEmpty (templateRoots[templateGroupId].children [i].texture)) {
						elementName = templateRoots[templateGroupId].children [i].texture;
					}
					return elementName;
				}
			}
		}
		return string.Empty;
	}
}
