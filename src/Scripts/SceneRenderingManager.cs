using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scene rendering manager deals controls a per scene settings.
/// Should control the flares
/// and the culldistances
/// </summary>
public class SceneRenderingManager : MonoBehaviour
{
    /// <summary>
    /// The culldistances. in the index follow the values of <b>smallObjectCulldistance</b> etc
    /// </summary>
    private float[] cullDistances;
    /// <summary>
    /// The flare lights. Find all the lights that have flares initially and store them for Update
    /// </summary>
    private List<Light> flareLights = new List<Light>();
    /// <summary>
    /// The flare intensities. store their initial intensities for dimming
    /// </summary>
    private List<float> flareIntensities;

    /// <summary>
    /// The flare start fade distance and the flare end fade distance. The distance where the lights fades
    /// begins and where it ends.
    /// </summary>
    public float flareStartFadeDistance = 50f;
    public float flareEndFadeDistance = 100f;

    /// <summary>
    /// The distances where objects,
    /// <b>smallObjectCulldistance</b> small objects
    /// <b>mediumObjectCulldistance</b> medium objects
    /// <b>largeObjectCulldistance</b> large objects
    /// Gets culled on
    /// </summary>
    public float smallObjectCulldistance = 200f;
    public float mediumObjectCulldistance = 500f;
    public float largeObjectCulldistance = 1000f;

    /// <summary>
    /// The ambient light to set
    /// </summary>
    public Color ambientLight = Color.magenta;
	

    #region Static Singleton
    /// <summary>
    /// Gets the SceneRenderingManager instance
    /// </summary>
    /// <value>
    /// The instance
    /// </value>
    public static SceneRenderingManager instance
    {
        get
        {
            return Singleton<SceneRenderingManager>.instanceNoFind;
        }
    }
    #endregion Static Singleton

    private void Start()
    {
        
        // Fog settings are published as shader globals once, at Start; later fog changes are not
        // forwarded.
        Shader.SetGlobalColor("_FOGCOLOR", RenderSettings.fogColor);
        Shader.SetGlobalFloat("_FOG_START", RenderSettings.fogStartDistance);
        Shader.SetGlobalFloat("_FOG_END", RenderSettings.fogEndDistance);

        // On low-end graphics medium and large cull distances halve (500 to 250, 1000 to 500);
        // small objects keep theirs.
        if (SystemIdentifier.IsLowEndGraphicsDevice())
        {
            mediumObjectCulldistance *= 0.5f;
            largeObjectCulldistance *= 0.5f;
        }

        // The singleton is only assigned in Start, so instance reads null before then; a second
        // manager logs and replaces the first.
        if (Singleton<SceneRenderingManager>.instanceNoFind != null)
        {
            Util.DebugLogError("Are there two Scene Rendering Managers?");
        }
        Singleton<SceneRenderingManager>.instanceNoFind = this;

        flareLights = new List<Light>();
        flareIntensities = new List<float>();

        // Lights are gathered once; lights created later are not faded.
        Light[] lights = (Light[])Util.FindExpensivelyObjectsOfType(typeof(Light));

        for (int i = 0; i < lights.Length; i++)
        {
            Light l = lights[i];
            // Lights with their own LightDiminisher are skipped so two scripts never drive the
            // same intensity.
            if (l.flare != null && l.type != LightType.Directional && l.GetComponent(typeof(LightDiminisher)) == null)
            {
                flareLights.Add(l);
                // flareIntensities[i] always belongs to flareLights[i]; both lists must stay in
                // step.
                flareIntensities.Add(l.intensity);
            }
        }

        RenderSettings.ambientLight = ambientLight;
    }

    /// <summary>
    /// Same linear fade as LightDiminisher: with 50 and 100, a light 75 away runs at half
    /// intensity.
    /// </summary>
    private void ManageFlare(Light lightIn, float intensity)
    {
        float distance = (Camera.main.transform.position - lightIn.transform.position).magnitude;
        if (distance >= this.flareEndFadeDistance)
        {
            lightIn.enabled = false;
        }
        else if (distance <= this.flareStartFadeDistance)
        {
            lightIn.enabled = true;
            lightIn.intensity = intensity;
        }
        else
        {
            lightIn.enabled = true;
            lightIn.intensity = intensity * (flareEndFadeDistance - distance) / (flareEndFadeDistance - flareStartFadeDistance);
        }
    }

    private void Update()
    {
        // Built once, when a main camera first exists; later edits to the distance fields have no
        // effect.
        if (this.cullDistances == null && Camera.mainCamera)
        {
            // One entry per Unity layer; layers left at 0 use the camera's far clip plane, and 16,
            // 17, 18 hold the small, medium and large distances.
            cullDistances = new float[32];
            cullDistances[16] = this.smallObjectCulldistance;
            cullDistances[17] = this.mediumObjectCulldistance;
            cullDistances[18] = this.largeObjectCulldistance;
            Camera.mainCamera.layerCullDistances = cullDistances;
        }

        for (int i = 0; i < flareLights.Count; i++)
        {
            this.ManageFlare(flareLights[i], flareIntensities[i]);
        }
    }
}
