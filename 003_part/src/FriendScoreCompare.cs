/*
 * Orders PKData by PlayerScore from highest to lowest; equal scores compare as 0, so List.Sort
 * leaves their relative order unspecified.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

internal class FriendScoreCompare : IComparer<PKData>
{
    // Call Back Function    
    public int Compare(PKData X, PKData Y)
    {
        if (X.PlayerScore > Y.PlayerScore)
        {
            return -1;
        }
        else if (X.PlayerScore < Y.PlayerScore)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }   
}
