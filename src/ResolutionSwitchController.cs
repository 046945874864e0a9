/*
 * At start, picks SD or HD UI assets by pointing the reference atlas and four reference fonts at
 * replacements loaded from Resources under atlas/, then unloads assets nothing uses any more. HD
 * is chosen when the screen height reaches HDResolutionCutOff or forceHD is set. forceSD overrides
 * both.
 */
using UnityEngine;

public class ResolutionSwitchController : MonoBehaviour
{
	/// <summary>
	/// Screen height in pixels at or above which HD loads. With 960, a 1080-pixel-tall screen gets
	/// HD and a 768-pixel one gets SD.
	/// </summary>
	public int HDResolutionCutOff = 960;
	
	public bool forceSD = false;
	
	public bool forceHD = false;
	
	public UIAtlas ReferenceAtlas;
    public string SDAtlas;
    public string HDAtlas;
	
    public UIFont ReferenceFontXXS;
    public string SDFontNameXXS;
	public string HDFontNameXXS;
    
	public UIFont ReferenceFontS;
	public string SDFontNameS;
	public string HDFontNameS;
	
    public UIFont ReferenceFontM;
	public string SDFontNameM;
	public string HDFontNameM;
	
	public UIFont ReferenceFontXL;
	public string SDFontNameXL;
	public string HDFontNameXL;


    void Start()
    {

		if (Screen.height >= HDResolutionCutOff || forceHD)
		{
			// forceSD is checked inside the HD branch, so setting both force flags gives SD.
			if (!forceSD)
			{
				// Widgets keep pointing at the reference atlas and fonts, and setting replacement
				// redirects them to the loaded asset. A name with no matching asset yields null.
				ReferenceAtlas.replacement = Resources.Load("atlas/" + HDAtlas, typeof(UIAtlas)) as UIAtlas;
				
				ReferenceFontXXS.replacement = Resources.Load("atlas/" + HDFontNameXXS, typeof(UIFont)) as UIFont;
				ReferenceFontS.replacement = Resources.Load("atlas/" + HDFontNameS, typeof(UIFont)) as UIFont;
				ReferenceFontM.replacement = Resources.Load("atlas/" + HDFontNameM, typeof(UIFont)) as UIFont;
				ReferenceFontXL.replacement = Resources.Load("atlas/" + HDFontNameXL, typeof(UIFont)) as UIFont;
				
				Debug.Log("Setting texture to HD");
			}
			else
			{
                ReferenceAtlas.replacement = Resources.Load("atlas/" + SDAtlas, typeof(UIAtlas)) as UIAtlas;
				
				ReferenceFontXXS.replacement = Resources.Load("atlas/" + SDFontNameXXS, typeof(UIFont)) as UIFont;
				ReferenceFontS.replacement = Resources.Load("atlas/" + SDFontNameS, typeof(UIFont)) as UIFont;
				ReferenceFontM.replacement = Resources.Load("atlas/" + SDFontNameM, typeof(UIFont)) as UIFont;
				ReferenceFontXL.replacement = Resources.Load("atlas/" + SDFontNameXL, typeof(UIFont)) as UIFont;
				
				Debug.Log("Setting texture to SD");
			}
		}
		else
		{
            ReferenceAtlas.replacement = Resources.Load("atlas/" + SDAtlas, typeof(UIAtlas)) as UIAtlas;
		
			ReferenceFontXXS.replacement = Resources.Load("atlas/" + SDFontNameXXS, typeof(UIFont)) as UIFont;
			ReferenceFontS.replacement = Resources.Load("atlas/" + SDFontNameS, typeof(UIFont)) as UIFont;
			ReferenceFontM.replacement = Resources.Load("atlas/" + SDFontNameM, typeof(UIFont)) as UIFont;
			ReferenceFontXL.replacement = Resources.Load("atlas/" + SDFontNameXL, typeof(UIFont)) as UIFont;
			Debug.Log("Setting texture to SD");
		}
			
		
		// Runs after the replacements are set, so the chosen set is referenced and kept.
		Resources.UnloadUnusedAssets();
    }
}
