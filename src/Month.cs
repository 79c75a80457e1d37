/*
 * Holds one month's profit, bounds, worth, tax and insurance figures.
 */
using UnityEngine;

public class Month
{
	public int profit;
	
	public int min;
	public int max;
	public int worth;
	
	public float incomeTax;
	public float insurance;
	
	public Month ()
	{
	}
}
