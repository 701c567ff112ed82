/*
 * Plays a reward animation in the UI: a few icon sprites fly from start points to the target for
 * the reward type, then the first one pulses in scale and hides. THIS is set in Awake for global
 * access. isActiveNow drops any StartMove call made while an animation runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResourcesParticles : MonoBehaviour
{
    public static ResourcesParticles THIS;
    /// <summary>
    /// flyTypes is indexed by the integer value of RewardType, so its order must follow that enum.
    /// </summary>
    [System.Serializable]
    public struct FlyType
    {
        public AdditionalTutor.RewardType rewType;
        public RectTransform endTransform;
        public Sprite ico;
        public float scale;
    }
    public AdditionalTutor.RewardType curRew;
    
    public FlyType[] flyTypes;

    public float moveSpeed;
    public float scaleSpeed;
    public RectTransform[] startPoints;
    public RectTransform[] particlesTransform;
    bool isActiveNow = false;
    private void Awake()
    {
        THIS = this;
    }
    public void StartMove(AdditionalTutor.RewardType rewType)
    {
        if (!isActiveNow)
        {
            StartCoroutine(Moving(rewType));
        }
    }   
    private IEnumerator Moving(AdditionalTutor.RewardType rewType)
    {
        isActiveNow = true;
        RectTransform endTransform = flyTypes[(int)rewType].endTransform;
        float w = endTransform.GetWidth();
        float h = endTransform.GetHeight();
        // startPoints needs at least as many entries as particlesTransform. For UNITS, only the
        // first particle gets the size, sprite and activation; the others are only moved to their
        // start points.
        for (int i = 0; i < particlesTransform.Length; i++)
        {
            particlesTransform[i].transform.position = startPoints[i].position;
            if (rewType == AdditionalTutor.RewardType.UNITS && i != 0)
            {
                continue;
            }     
            particlesTransform[i].SetWidth(w);
            particlesTransform[i].SetHeight(h);
            particlesTransform[i].GetComponent<Image>().sprite = flyTypes[(int)rewType].ico;
            particlesTransform[i].gameObject.SetActive(true);
        }
        Vector3 endScale = new Vector3(flyTypes[(int)rewType].scale, flyTypes[(int)rewType].scale, 1);
        SoundStorageMain.PlaySoundAction(SoundStorageMain.StorageSound.ResParticles);
        // Needs at least three particles, and ends as soon as any one of the first three arrives;
        // MoveTowards stops exactly on the target, so the comparison can become false. With
        // moveSpeed 600 and a 0.02 s frame, each particle moves 12 units.
        while (particlesTransform[0].position != endTransform.position && particlesTransform[1].position != endTransform.position && particlesTransform[2].position != endTransform.position)
        {
            for (int i = 0; i < particlesTransform.Length; i++)
            {
                particlesTransform[i].position = Vector3.MoveTowards(particlesTransform[i].position, endTransform.position, moveSpeed * Time.deltaTime);
            }
            yield return null;
        }
        particlesTransform[1].gameObject.SetActive(false);
        particlesTransform[2].gameObject.SetActive(false);
        particlesTransform[0].position = endTransform.position;
        SoundStorageMain.PlaySoundAction(SoundStorageMain.ResTypeToStorageType((AdditionalTutor.RewardType)((int)rewType)));
        Vector3 startScale = endTransform.localScale;
        particlesTransform[0].localScale = startScale;
        // Scales from the target's own local scale to the reward scale and back again, at
        // scaleSpeed per second.
        while (particlesTransform[0].localScale != endScale)
        {
            particlesTransform[0].localScale = Vector3.MoveTowards(particlesTransform[0].localScale, endScale, scaleSpeed * Time.deltaTime);
            yield return null;
        }
        while (particlesTransform[0].localScale != startScale)
        {
            particlesTransform[0].localScale = Vector3.MoveTowards(particlesTransform[0].localScale, startScale, scaleSpeed * Time.deltaTime);
            yield return null;
        }
        particlesTransform[0].gameObject.SetActive(false);
        isActiveNow = false;
    }
}
