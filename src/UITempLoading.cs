/*
 * Shows a loading bar on an existing panel. create adds a host object, finds "Panel - Temp" under
 * the parent, shows it at full alpha and caches its slider. setProgress moves the slider, and
 * DestoryMe removes only the host object, leaving the panel active.
 */
using UnityEngine;

public class UITempLoading : MonoBehaviour {

    public  GameObject  root;

    UISlider    sliderLoading;

    public static UITempLoading create(GameObject parent)
    {
        var     obj = new GameObject();
        obj.name = "TempLoading";

        UITempLoading tmpLoading    =   obj.AddComponent< UITempLoading>();
        tmpLoading.root = GenericHelper.FindChildByName(parent, "Panel - Temp");

        tmpLoading.root.SetActive(true);
        tmpLoading.root.GetComponent<UIPanel>().alpha =1;

        GameObject sliderGo =   GenericHelper.FindChildByName(tmpLoading.root, "Slider");
        tmpLoading.sliderLoading    =  sliderGo.GetComponent<UISlider>();


        return  tmpLoading;
    }

	void Start ()
    {
	
	}


	// Update is called once per frame
	void Update ()
    {
	
	}


    public  void  setProgress(float progressValue)
    {
        sliderLoading.value = progressValue;
    }

    public  void    DestoryMe()
    {
        GameObject.Destroy(this.gameObject);
    }
}
