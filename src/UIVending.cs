/*
 * Runs a gun-building menu on an object that also carries a Character and a Gun. The player
 * spreads a single gunbucks budget over one slider per Loot.eLootTypes value except BulletDamage,
 * which is fixed at 1 point. While the menu is active, Update moves the category highlight with
 * the vertical stick and scrolls the highlighted slider with the horizontal one. It also calls
 * UpdateAllocatedCurrencies, which recomputes the unspent amount, each slider's cap and its label
 * from the Gun's projected properties, and sends a gun request. toggle opens and closes the menu
 * and saves the character on close.
 */
using UnityEngine;
using System.Collections.Generic; // Dictionary...
using System; // Math.Floor

public class UIVending : MonoBehaviour
{
    // current governor of the UI and value as it rolls between options
    float selectorValue = 0;

    // NEW UI STUFF
    UIElementRangedSelector monoCurrencySelector; // a 'digital' element with min and max used for the remaining unuseed funds
    /// <summary>
    /// PurchaseGun and PreviewGunPurchase look up sliders by type, so those types must be present.
    /// </summary>
    Dictionary<Loot.eLootTypes, UIElementSlider> propertySliders; // map of 1:1 correspondences of all the 'properties' of the gun, from damage to magazine size

    public GameObject UIBoxPrefab;
    /// <summary>
    /// Filled only for prefab copies that carry an AdjustableBoxBorder.
    /// </summary>
    Dictionary<Loot.eLootTypes, AdjustableBoxBorder> UIBoxes;
    AdjustableBoxBorder monoCurrencyBox;
    
    /// <summary>
    /// Categories moved per second at full stick deflection in ProcessCategorySelectorInput.
    /// </summary>
    float selectorScalar = 6;

    // data
    bool isActive = false; // game state...
    Character owner; // player object
    Gun ownerGun; // gun component of player
    Dictionary<Loot.eLootTypes, uint> currency; // person's money, which for now just corresponds to property point indices, instead of being actual currency types
    Dictionary<Loot.eLootTypes, uint> lastPurchase;

    public int defaultCurrencyAmount;

    public AudioClip purchaseSound;

    // property point budget...
    uint gunbucks;
    public int startingGunbucks;
    
    /// <summary>
    /// Integer part of selectorValue read as a category, so 2.5 selects the type whose value is 2.
    /// ProcessCategorySelectorInput keeps selectorValue between 1 and the type count minus one, so
    /// the type with value 0 is never selected.
    /// </summary>
    Loot.eLootTypes selectedType 
    {
        get { return (Loot.eLootTypes)(int)Math.Floor(selectorValue); } 
    }

	// Use this for initialization
	void Start ()
    {
        owner = GetComponent<Character>();
        ownerGun = GetComponent<Gun>();

        currency = new Dictionary<Loot.eLootTypes, uint>();

        propertySliders = new Dictionary<Loot.eLootTypes, UIElementSlider>();
        UIBoxes = new Dictionary<Loot.eLootTypes, AdjustableBoxBorder>();
        // Sliders are built before the saved gunbucks are applied below; UpdateAllocatedCurrencies
        // later resets each slider's maximum to the current gunbucks.
        CreatePropertySliders();

        if (SaveGame.sInstance != null) SetCurrency(SaveGame.sInstance.m_saveData["gunbucks"].AsInt);
        else Debug.LogWarning("Can't set currency from save, save game not yet loaded!");

        // Starts with an even split of the budget and sends a request for that gun right away.
        CraftEZGun();
	}

    /// <summary>
    /// Creates the currency readout, then one slider and one box per property type, skipping
    /// BulletDamage.
    /// </summary>
    void CreatePropertySliders()
    {
        monoCurrencySelector = new UIElementRangedSelector(default(Rect), "Gunbucks", 0, (int)gunbucks);
        monoCurrencySelector.omitsMaxValue = true; monoCurrencySelector.usesMegaNumbers = true;
        monoCurrencySelector.valuePrefix = "unspent: ";

        string button = "X";
        if (owner.localPlayerIndex == 5) button = "X";

        monoCurrencySelector.postFix = "\nPress " + button + " for E-Z Gun";

        GameObject monoCurBox = (GameObject)Instantiate(UIBoxPrefab);
        monoCurBox.name = "monoCurrencyBox";
        monoCurrencyBox = monoCurBox.GetComponent<AdjustableBoxBorder>();

        propertySliders = new Dictionary<Loot.eLootTypes, UIElementSlider>();

        foreach (Loot.eLootTypes iType in Enum.GetValues(typeof(Loot.eLootTypes)))
        {
            if (iType == Loot.eLootTypes.BulletDamage) continue;

            UIElementSlider slider = new UIElementSlider(iType.ToString(), 1, (float)gunbucks);
            propertySliders.Add(iType, slider);

            GameObject newUiBox = (GameObject)Instantiate(UIBoxPrefab);
            AdjustableBoxBorder box = newUiBox.GetComponent<AdjustableBoxBorder>();
            newUiBox.name = iType.ToString();
            if (box) UIBoxes.Add(iType, box);
        }

        UpdateSelectorExtents();
        // The highlight starts at the category with value 1, and that slider is marked active to
        // match.
        selectorValue = 1;
        propertySliders[selectedType].isActive = true;
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (!isActive) return;

        // Comparing the category before and after input lets the active flag move from the old
        // slider to the new one.
        Loot.eLootTypes preKeyPoll = selectedType;
        ProcessCategorySelectorInput();
        Loot.eLootTypes postKeyPoll = selectedType;
        if (preKeyPoll != postKeyPoll) // deselect and reselect the one we just switched off and onto
        {
            propertySliders[preKeyPoll].isActive = false;
            propertySliders[postKeyPoll].isActive = true;
        }

        // Runs every active frame before this frame's scroll, so caps and labels use the slider
        // values from the end of the previous frame, and a gun request goes out each frame.
        UpdateAllocatedCurrencies(); // move payload holders and max points that can be assigned somewhere else
        propertySliders[postKeyPoll].Scroll(owner.GetPlayerAxis("L_XAxis"));

        if (owner.GetPlayerButtonDown("A"))
        {
            PurchaseGun();
        }
        if (owner.GetPlayerButtonDown("B"))
        {
            toggle();
        }

        if (owner.GetPlayerButtonDown("X"))
        {
            CraftEZGun();
        }
    }

    /// <summary>
    /// Sum of the slider values, each truncated to a whole number, so 2.7 and 3.6 give 2 + 3 = 5.
    /// </summary>
    uint AllocatedCurrencyTotal()
    {
        uint budget = 0;
        foreach (UIElementSlider element in propertySliders.Values)
        {
            budget += (uint)element.currentValue;
        }
        return budget;
    }

    /// <summary>
    /// Sends the current slider values, cast to int, together with a constant 1. The meaning of
    /// each position is set by RequestGunCreation.
    /// </summary>
    void PurchaseGun()
    {
        owner.RequestGunCreation(
                (int)propertySliders[Loot.eLootTypes.ArmorPiercing].currentValue,
                1,
                (int)propertySliders[Loot.eLootTypes.Burst].currentValue,
                (int)propertySliders[Loot.eLootTypes.MagazineSize].currentValue,
                (int)propertySliders[Loot.eLootTypes.RateOfFire].currentValue,
                (int)propertySliders[Loot.eLootTypes.Accuracy].currentValue
            , false);
    }
	
	void SetUiBoxesEnabled(bool pFlag)
	{
        monoCurrencyBox.SetEnabled(pFlag);
	}

    // sync the user to this vendor machine UI...
    public void toggle()
    {
        owner.ToggleMenuControlState();
        isActive = !isActive;
        if (isActive)
        {
            UpdateUIBoxSkin();
            UpdateAllocatedCurrencies();
            SetUiBoxesEnabled(true);
        }
        else // deactivating
        {
            SetUiBoxesEnabled(false);
            PlayPurchaseSound();
            owner.SaveCharacter();
        }
    }

    /// <summary>
    /// Applies the owner's current camo to every property box and to the currency box.
    /// </summary>
    void UpdateUIBoxSkin()
    {
        WearableCamo uiCamo = owner.m_currentCamo;
        foreach (KeyValuePair<Loot.eLootTypes, AdjustableBoxBorder> UIBoxPair in UIBoxes)
        {
            UIBoxPair.Value.ApplyCamo(uiCamo);
        }
        monoCurrencyBox.ApplyCamo(uiCamo);
    }
	
	public void UpdateSelectorExtents()
	{
	}

    // calculates selector value from frame input
    void ProcessCategorySelectorInput()
    {
        // The vertical axis is negated before use. With no input, selectorValue snaps to the
        // middle of its category, for example from 3.9 to 3.5, so half a category of travel is
        // needed to change the selection. At 60 frames per second a full deflection adds 6/60 =
        // 0.1 per frame, which crosses into the next category in about five frames.
        float yAxisRead = -owner.GetPlayerAxis("L_YAxis");
        // "snap" selector to the middle of its range if it's not actively using it
        if (Mathf.Abs(yAxisRead) < 0.01) selectorValue = Mathf.Floor(selectorValue) + 0.5f;
        selectorValue += yAxisRead * Time.deltaTime * selectorScalar;
        // clamp into range
        int propertySlidersCount = Enum.GetValues(typeof(Loot.eLootTypes)).Length;
        // Clamped from 1 to count minus 1. At the top, the snap to count minus 0.5 is pulled back
        // to count minus 1, which still selects the last type.
        selectorValue = Mathf.Clamp(selectorValue, 1, propertySlidersCount - 1);
    }
	
	// Fixed frame rate loop
	void FixedUpdate ()
	{
        if (!isActive) return;

	}

    /// <summary>
    /// Adds amount to the single gunbucks budget that every slider draws from.
    /// </summary>
    public void AddCurrency(Loot.eLootTypes currencyType, uint amount)
    {
        gunbucks += amount;
    }

    /// <summary>
    /// Throws KeyNotFoundException for a type that is absent from currency, which Start creates
    /// empty.
    /// </summary>
    public uint GetCurrencyCount(Loot.eLootTypes currencyType)
    {
        return currency[currencyType];
    }

    public Dictionary<Loot.eLootTypes, uint> GetCurrencyDictionary()
    {
        return currency;
    }

    /// <summary>
    /// Stores the caller's dictionary object itself, so later changes on either side are shared.
    /// </summary>
    public void SetCurrency(Dictionary<Loot.eLootTypes, uint> newCurrencyAmounts)
    {
        currency = newCurrencyAmounts;
    }

    /// <summary>
    /// The cast is unchecked by default, so a negative value such as -1 becomes 4294967295.
    /// </summary>
    public void SetCurrency(int newCurrency)
    {
        gunbucks = (uint)newCurrency;
    }

    void OnGUI()
    {
        if (!isActive) return;

        monoCurrencySelector.Draw();

        foreach (Loot.eLootTypes propType in propertySliders.Keys)
        {
            propertySliders[propType].Draw();
        }
    }

    public void PlayPurchaseSound()
    {
        GetComponent<AudioSource>().PlayOneShot(purchaseSound);
    }

    /// <summary>
    /// Builds a points map covering every property type, with BulletDamage at 1 and the rest taken
    /// from the given sliders, and returns the Gun's projection of it. selectors must hold every
    /// other type.
    /// </summary>
    public Dictionary<Loot.eLootTypes, float> PreviewGunPurchase(Dictionary<Loot.eLootTypes, UIElementSlider> selectors)
    {
        // convert working gui about number of 'gunbucks' (property points) spent on each type of property into
        // intended juice values, then invoke each gun's bonus prediction based on maxval and intended juice
        Dictionary<Loot.eLootTypes, uint> projectedPurchase = new Dictionary<Loot.eLootTypes, uint>();
        foreach (Loot.eLootTypes iterPropType in Enum.GetValues(typeof(Loot.eLootTypes)))
        {
            if (iterPropType == Loot.eLootTypes.BulletDamage) projectedPurchase.Add(iterPropType, 1);
            else projectedPurchase.Add(iterPropType, (uint)selectors[iterPropType].currentValue);
        }

        return ownerGun.GetProjectedGunProperties(projectedPurchase);
    }

    /// <summary>
    /// Value of one point: projects the gun with every property at 0, then with one point in type,
    /// and returns the difference. For Accuracy the difference is negated, so a falling projected
    /// accuracy gives a positive ratio.
    /// </summary>
    public float GetGunbuckRatio(Loot.eLootTypes type)
    {
        Dictionary<Loot.eLootTypes, uint> noObjectives = new Dictionary<Loot.eLootTypes, uint>();
        // Every property starts at 0 points, so the projection and the indexer find each key.
        foreach (Loot.eLootTypes iType in Enum.GetValues(typeof(Loot.eLootTypes))) noObjectives.Add(iType, 0);
        Dictionary<Loot.eLootTypes, float> oldGun = ownerGun.GetProjectedGunProperties(noObjectives);
        noObjectives[type]++;
        Dictionary<Loot.eLootTypes, float> newGun = ownerGun.GetProjectedGunProperties(noObjectives);
        float diff = newGun[type] - oldGun[type];
        if (type == Loot.eLootTypes.Accuracy) diff *= -1;
        return diff;
    }

    /// <summary>
    /// Returns a delegate that recomputes the projection from the live slider values on every call.
    /// Returns null for any type not listed.
    /// </summary>
    public UIElementFormulaicSelector.formulaResult GetProjectedProperty(Loot.eLootTypes type)
    {
        if (type == Loot.eLootTypes.BulletDamage) return new UIElementFormulaicSelector.formulaResult(GetDamage);
        if (type == Loot.eLootTypes.RateOfFire) return new UIElementFormulaicSelector.formulaResult(GetRoF);
        if (type == Loot.eLootTypes.MagazineSize) return new UIElementFormulaicSelector.formulaResult(GetMagSize);
        if (type == Loot.eLootTypes.Burst) return new UIElementFormulaicSelector.formulaResult(GetBurst);
        if (type == Loot.eLootTypes.Accuracy) return new UIElementFormulaicSelector.formulaResult(GetSpread);
        if (type == Loot.eLootTypes.ArmorPiercing) return new UIElementFormulaicSelector.formulaResult(GetAP);
        return null;
    }

    /// <summary>
    /// Splits gunbucks evenly across the sliders with truncation, so 103 over 5 sliders gives 20
    /// each and leaves 3 unspent. It returns early if Start has not built the sliders yet.
    /// </summary>
    public void CraftEZGun()
    {
        if (propertySliders == null)
        {
            Debug.LogWarning("Attempted to create EZgun before property sliders existed");
            return;
        }

        int partitionedCash = (int) ((float)gunbucks / propertySliders.Count);
        foreach (KeyValuePair<Loot.eLootTypes, UIElementSlider> typeSliderPair in propertySliders)
        {
            typeSliderPair.Value.forceCurrentValue(partitionedCash);
        }

        PurchaseGun();
    }

    void UpdateAllocatedCurrencies()
    {
        monoCurrencySelector.maximumValue = (int)gunbucks;
        // Nothing remains when the sliders hold more than gunbucks (the unsigned subtraction
        // would wrap to a very large number).
        uint moneyRemainder = gunbucks - Math.Min(gunbucks, AllocatedCurrencyTotal());
        monoCurrencySelector.forceCurrentValue(moneyRemainder); // currentValue is readonly in this selector...

        Dictionary<Loot.eLootTypes, float> gunProperties = ownerGun.GetProjectedGunProperties(BuildPurchasePrice());

        foreach (KeyValuePair<Loot.eLootTypes, UIElementSlider> propertyBudget in propertySliders)
        {
            propertyBudget.Value.SetMax((float)gunbucks);
            // A slider can grow only by the unspent amount. With 100 gunbucks, 70 allocated and
            // this slider at 20, its cap is 20 + 30 = 50.
            propertyBudget.Value.SetEffectiveCap(propertyBudget.Value.currentValue + moneyRemainder);
            // The scroll step scales with the budget, for example 2 per unit at 100 gunbucks.
            propertyBudget.Value.scrollScalar = (float)gunbucks / 50.0f;
            // The label shows this property's projected value under the current allocation.
            propertyBudget.Value.titlePostfix = ": " +Utility.GetMegaNumbersString(gunProperties[propertyBudget.Key]) + " " + Loot.GetPropertyDescriptor(propertyBudget.Key);
        }
        PurchaseGun();
    }

    /// <summary>
    /// Slider values truncated to whole points, plus BulletDamage at 1. The sliders never include
    /// BulletDamage, so the Add below cannot hit a duplicate key.
    /// </summary>
    Dictionary<Loot.eLootTypes, uint> BuildPurchasePrice()
    {
        Dictionary<Loot.eLootTypes, uint> priceForGun = new Dictionary<Loot.eLootTypes, uint>();

        foreach (KeyValuePair<Loot.eLootTypes, UIElementSlider> type_slider in propertySliders)
        {
            priceForGun.Add(type_slider.Key, (uint)type_slider.Value.currentValue);
        }

        priceForGun.Add(Loot.eLootTypes.BulletDamage, 1); // damage is always one... maybe

        return priceForGun;
    }

    public uint GetGunbucks()
    {
        return gunbucks;
    }

    /// <summary>
    /// Each getter recomputes the full projection from the current sliders and picks out one
    /// property.
    /// </summary>
    public float GetDamage() 
    {
        return PreviewGunPurchase(propertySliders)[Loot.eLootTypes.BulletDamage];
    }
    public float GetRoF()
    {
        return PreviewGunPurchase(propertySliders)[Loot.eLootTypes.RateOfFire];
    }
    public float GetMagSize()
    {
        return PreviewGunPurchase(propertySliders)[Loot.eLootTypes.MagazineSize];
    }
    /// <summary>
    /// Reports spread as 100 minus projected accuracy, for example 100 - 85 = 15.
    /// </summary>
    public float GetSpread() 
    {
        Dictionary<Loot.eLootTypes, float> projectedValues = PreviewGunPurchase(propertySliders);
        return 100 - projectedValues[Loot.eLootTypes.Accuracy];
    }
    public float GetBurst()
    {
        return PreviewGunPurchase(propertySliders)[Loot.eLootTypes.Burst];
    }
    public float GetAP()
    {
        return PreviewGunPurchase(propertySliders)[Loot.eLootTypes.ArmorPiercing];
    }
}
