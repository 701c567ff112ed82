using System.Collections.Generic;
using UnityEngine;

public class CardParameters : MonoBehaviour
{
    /// <summary>
    /// Parameter rows of the card; row i shows parameter i + 1
    /// </summary>
    public GameObject[] Parameters;

    public void EnableParameters(List<int> enabledParameters)
    {
        for (int i = 0; i < Parameters.Length; i++)
        {
            Parameters[i].SetActive(enabledParameters.Contains(i + 1));
        }
    }
}
