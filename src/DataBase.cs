/*
 * Factory base in which a subclass builds a T for a container of type U.
 */
using UnityEngine;

public abstract class DataBase<T,U>
{
	public abstract T Create(U container);
}
