/*
 * Maps city ids to the id of the power that holds each city. CopyFrom swaps in a new dictionary
 * copied from another City, so the two objects never share one dictionary.
 */
using System.Collections.Generic;

public class City : IDataObject
{
 
    /// <summary>
    /// 城市 （城市id，占领势力id）
    /// </summary>
    public Dictionary<int, int> dicCity;

    public City()
    {
        dicCity = new Dictionary<int, int>();
    }

    public void CopyFrom(object obj)
    {
        if (obj.GetType() != typeof(City))
        {
            return;
        }
        City city = (City)obj;
        this.dicCity.Clear();
        dicCity = null;
        dicCity = new Dictionary<int, int>(city.dicCity);
    }
}
