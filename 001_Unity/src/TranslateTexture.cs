/*
 * Swaps a UITexture's texture to the one listed for the current language, on localization and on
 * enable when the language changed since the last run.
 */
using UnityEngine;
using IndustryModel;

public class TranslateTexture : MonoBehaviour
{
    [System.Serializable]
    public struct LangTex
    {
        public string lang;
        public Texture2D tex;
    }
    public LangTex[] langTexture;

    public UITexture target;

    string clang = string.Empty;

    void OnEnable()
    {
        if (Loca.lang != clang)
        {
            OnLocalize();
        }
    }

    void OnLocalize()
    {
        if (target == null)
        {
            Debug.LogWarning(name + ".TranslateTexture.target not set",this);
            return;
        }
        // The language is recorded before searching, so a missing entry is logged once and is not
        // retried on enable.
        clang = Loca.lang;
        foreach (LangTex a in langTexture)
        {
            if (a.lang == clang)
            {
                target.mainTexture = a.tex;
                return;
            }
        }
        Debug.LogWarning(name + ".TranslateTexture has no Texture set for language " + clang, this);
    }
}
