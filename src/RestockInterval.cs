/*
 * Restock schedule: Daily is 0, then Sunday 1 through Saturday 7.
 */
using UnityEngine;

public enum  RestockInterval
{
    Daily, 
    Sunday, 
    Monday, 
    Tuesday, 
    Wednesday, 
    Thursday, 
    Friday, 
    Saturday
}
