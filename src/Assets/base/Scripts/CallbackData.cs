using System;

// A callback saved with a UIElement: a static UICallback factory of UIUtils or ShellManager by name, with its parameters as text.
[Serializable]
public class CallbackData
{
	public string name;
	public string[] parameterTypes;	// "System.String", "System.Int32", "System.Int64", "System.Single" or "System.Boolean"
	public string[] parameterValues;
	public bool[] isParamElemId;	// the parameter is an element id (typed System.Int64) replaced by that element

	[NonSerialized] public object[] parameters;	// parsed once, in UIElement.SetupCallbacks
}
