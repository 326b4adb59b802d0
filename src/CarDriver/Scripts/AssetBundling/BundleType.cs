public enum BundleType
{
	/// <summary>
	/// Level is the default (0) for an unset field.
	/// </summary>
	Level,		// bundles dynamically loaded levels
	Assets,		// bundles non-level assets that will only be loaded during a session
	UI,			// bundles non-level structural, generic assets that are loaded between levels
	Music		// bundles independently downloadable music for sale 
}
