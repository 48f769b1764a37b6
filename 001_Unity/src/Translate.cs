/*
 * Localizes a label or an input placeholder from a language key with optional format parameters.
 * The key, the parameters or a single parameter can be set through members that each re-run
 * OnLocalize, while OnEnable re-runs it only when the language differs from the one last applied.
 * When no key is set, the target's current text becomes the key.
 */
using IndustryModel;
using System;
using UnityEngine;

public class Translate : MonoBehaviour
{
    public bool capitalize;

    public string LangKey
    {
        get
        {
            return this.langkey;
        }
        set
        {
            this.langkey = value;
            this.OnLocalize();
        }
    }

    public bool KeyExists
    {
        get
        {
            return this.keyExists;
        }
    }

    public UnityEngine.MonoBehaviour target;

    public string[] param;

    public bool localizeParams;

    /// <summary>
    /// True only during OnEnable's call, where a text that is not a known key is left alone instead
    /// of being adopted as key.
    /// </summary>
    bool enabling;

    public string langkey = string.Empty;

    private bool keyExists;

    /// <summary>
    /// Language of the last successful lookup; cleared when the key is missing, so OnEnable tries
    /// again later.
    /// </summary>
    private string clang = string.Empty;
    public void UpdateSingleParam(int which, string val)
    {
        // Requires param to already hold index which; the array is written in place.
        param[which] = val;
        OnLocalize();
    }
    public void UpdateParams(params string[] newparams)
    {
        this.param = newparams;
        this.OnLocalize();
    }

    public void SetKeyParams(string key, string[] newparams)
    {
        this.langkey = key;
        this.param = newparams;
        this.OnLocalize();
    }

    void OnEnable()
    {
        if (Loca.Ready && Loca.lang != this.clang)
        {
            enabling = true;
            this.OnLocalize();
            enabling = false;
        }
    }

    private void OnLocalize()
    {
        UILabel uILabel = null;
        UIInput uIInput = null;

        // A null target falls back to a UILabel on this object, which is stored as target, then to
        // one in the children, which is not stored.
        if (this.target == null || this.target is UILabel)
        {
            uILabel = (this.target as UILabel);
            if (uILabel == null)
            {
                uILabel = base.GetComponent<UILabel>();
                this.target = uILabel;
            }
            if (uILabel == null)
            {
                uILabel = base.GetComponentInChildren<UILabel>();
            }
            if (uILabel == null)
            {
                Debug.LogWarning("Translate: No Target to localize", this);
                return;
            }
            if (this.langkey == string.Empty)
            {
                if (enabling && !Loca.Contains(uILabel.text))
                {
                    return;
                }
                this.langkey = uILabel.text;
            }
        }
        else if (this.target is UIInput)
        {
            uIInput = (this.target as UIInput);
            if (this.langkey == string.Empty)
            {
                if (enabling && !Loca.Contains(uIInput.defaultText))
                {
                    return;
                }
                this.langkey = uIInput.defaultText;
            }
        }
        else
        {
            // An unknown target leaves both label and input null, so the text is computed but
            // assigned nowhere.
            Debug.Log("Translate: Target " + this.target + " wasn't identified at all", this.target);
        }
        this.keyExists = Loca.Contains(this.langkey);
        string text = string.Empty;
        if (Loca.Contains(this.langkey))
        {
            this.clang = Loca.lang;
        }
        else
        {
            this.clang = string.Empty;
        }
        if (this.param != null && this.param.Length > 0)
        {
            string[] array = new string[this.param.Length];
            for (int i = 0; i < this.param.Length; i++)
            {
                // Parameters are looked up as keys when localizeParams is set, or copied with null
                // turned into empty.
                array[i] = (this.localizeParams ? Loca.Get(this.param[i]) : (string.IsNullOrEmpty(this.param[i]) ? string.Empty : this.param[i]));
            }
            string text2 = Loca.Get(this.langkey);
            try
            {
                // If formatting fails, for example a text using {2} with only two parameters, the
                // exception is logged and the text stays empty.
                text = string.Format(text2, array);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex, this);
            }
        }
        else
        {
            text = Loca.Get(this.langkey);
        }
        if (this.capitalize)
        {
            text = text.ToUpper(Loca.GetCulture(string.Empty));
        }
        if (uILabel != null)
        {
            uILabel.text = text;
        }
        else if (uIInput != null)
        {
            uIInput.defaultText = text;
            // For inputs both the placeholder and the visible label receive the text.
            uIInput.label.text = text;
        }
    }
}
