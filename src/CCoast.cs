/*
 * Holds a price as one amount in one currency. The three-argument constructor takes the first
 * non-zero of gold, oil and gems, so (0, 5, 3) gives 5 Oil and (0, 0, 0) gives 0 Gems.
 */
using System;

[Serializable]
public class CCoast
{
    public ECurrency Currency;
    public float Coast;
    public float NeededResource;
	public string CoastPaid;

    public CCoast()
    {
        
    }

    public CCoast(int gold, int oil, int gems)
    {
        if(gold != 0)
        {
            Coast = gold;
            Currency = ECurrency.Gold;
            return;
        }
        
        if(oil != 0)
        {
            Coast = oil;
            Currency = ECurrency.Oil;
            return;
        }
        
        Coast = gems;
        Currency = ECurrency.Gems;
    }

}
