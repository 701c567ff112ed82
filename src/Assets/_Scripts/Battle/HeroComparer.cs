/*
 * Orders heroes randomly: the same reference compares equal, otherwise -1 or 1 with equal odds, so
 * sorting shuffles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroComparer : IComparer<HeroAI>
{
    public int Compare(HeroAI hero1, HeroAI hero2)
    {
        if(ReferenceEquals(hero1, hero2))
        {
            return 0;
        }
        if(Random.value < 0.5f)
        {
            return -1;
        }
        else
        {
            return 1;
        }

    }
}
