/*
 * Stores the template and list index, then calls Init, which reads the template.
 */
using UnityEngine;

public abstract class ShopDataGenericity<T> : ShopData
{
	public T template { get; private set; }
	public ShopDataGenericity(T t,int indexInList)
	{
		template = t;
		index = indexInList;
		Init ();
	}
}
