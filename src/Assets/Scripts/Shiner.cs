/*
 * After login, picks gold or crystal at random every 15 seconds. It sweeps the chosen material's
 * "_Range" value from -2 to 2 over ShineSpeed seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shiner : MonoBehaviour
{

    public float ShineSpeed;
    public Material GoldMaterial, CrystalMaterial;
    void Awake()
    {
        ServerController.OnLoginFinished += InitializeShine;
    }
    void InitializeShine()
    {
        ChooseShine();
    }
    public void ChooseShine()
    {
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            // Random.Range(15, 15) with integers returns 15, so the delay is fixed.
            Invoke("GoldShineRequest", UnityEngine.Random.Range(15, 15));
        }
        else
        {
            Invoke("CrystalShineRequust", UnityEngine.Random.Range(15, 15));
        }
    }
    public void GoldShineRequest()
    {
        StartCoroutine(ShineRoute(GoldMaterial));
        // Reschedules at once, so the next pick does not wait for the sweep to finish.
        ChooseShine();
    }
    public void CrystalShineRequust()
    {
        StartCoroutine(ShineRoute(CrystalMaterial));
        ChooseShine();
    }

    public IEnumerator ShineRoute(Material mat)
    {
        float Timer = 0;
        while (Timer < ShineSpeed)
        {
            Timer += Time.deltaTime;
            float NormilizedVal = Timer / ShineSpeed;
            mat.SetFloat("_Range", Mathf.Lerp(-2f, 2f, NormilizedVal));
            yield return new WaitForEndOfFrame();
        }
    }
}
