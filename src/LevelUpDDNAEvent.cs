/*
 * Builds the "levelUp" analytics event with the user group, a fixed levelUpName and a reward
 * table. getReward nests a Hashtable under rewardProducts, built fresh on each read. The other
 * getters assemble item and currency tables from fixed literal values, and each returns new
 * objects.
 */
using UnityEngine;

using SimpleJSON;


public class LevelUpDDNAEvent : DeltaDNABaseEvent
{
	#region	Public Methods

	public static LevelUpDDNAEvent create()
	{
		LevelUpDDNAEvent ach = new LevelUpDDNAEvent();
		ach.init();
		return ach;
	}

	#endregion

	#region Private Methods
	protected void init()
	{
		eventName = "levelUp";
	
		registerGroup(DeltaDNAParamUserGroup.create());
		registerParam("levelUpName", 	"LevelUp");
		registerParam("reward", 		getReward);
	}
	#endregion


	/// <summary>
	/// Read once during init; gives a table whose rewardName is a fixed label and whose
	/// rewardProducts is the empty table from getRewardProducts.
	/// </summary>
	public System.Collections.Hashtable getReward
	{
		get
		{
			System.Collections.Hashtable table =  new System.Collections.Hashtable();
			table["rewardName"]			= "rewardName";
			table["rewardProducts"]		= getRewardProducts;
			return table;
		}
	}

	public System.Collections.Hashtable getRewardProducts
	{
		get
		{
			System.Collections.Hashtable table =  new System.Collections.Hashtable();
			return table;
		}
	}

	/// <summary>
	/// Returns a one-element list holding a table with itemAmount 1 and fixed itemName and itemType
	/// strings; getRewardProductsVirtualCurrencies has the same shape with currency keys.
	/// </summary>
	public System.Collections.ArrayList getRewardProductsItems
	{
		get
		{
			System.Collections.ArrayList array =  new System.Collections.ArrayList();
			System.Collections.Hashtable table =  new System.Collections.Hashtable();
			table["itemAmount"]			= 1;
			table["itemName"]			= "ItemName";
			table["itemType"]			= "itemType";
			array.Add(table);
			return array;
		}
	}

	public System.Collections.Hashtable getRewardProductsRealCurrency
	{
		get
		{
			System.Collections.Hashtable table =  new System.Collections.Hashtable();
			table["realCurrencyAmount"]			= 1;
			table["realCurrencyType"]			= "RealCurrencyType";
			return table;
		}
	}

	public System.Collections.ArrayList getRewardProductsVirtualCurrencies
	{
		get
		{
			System.Collections.ArrayList array  =  new System.Collections.ArrayList();
			System.Collections.Hashtable table  =  new System.Collections.Hashtable();
			table["virtualCurrencyAmount"]		= 1;
			table["virtualCurrencyName"]		= "virtualCurrencyName";
			table["virtualCurrencyType"]		= "virtualCurrencyType";
			array.Add(table);
			return array;
		}
	}

}
