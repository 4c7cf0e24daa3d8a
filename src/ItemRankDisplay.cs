/*
 * Shows one icon per rank level, in list order. For rank 3, icons 0 to 2 are active and the rest
 * hidden, and a rank of 0 or below hides every icon.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemRankDisplay : MonoBehaviour
{
	[SerializeField] private List<GameObject> _rankIcons;

	public void Populate(int rank)
	{
	    for (int i = 0; i < _rankIcons.Count; i++)
	    {
            _rankIcons[i].TrySetActive(i <= rank - 1);
	    }
	}
}
