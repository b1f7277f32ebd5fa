/*
 * Stores a delay as seconds, minutes, hours and days and fixes the absolute fire time once, from
 * DateTime.Now in the constructor. Later reads return that same moment.
 */
using System;
using UnityEngine;

public class NotificationTime
{
    protected DateTime _fireDate;
    public int Seconds;
    public int Minutes;
    public int Hours;
    public int Days;
    
    public NotificationTime(int seconds, int minutes = 0, int hours = 0, int days = 0)
    {
        Seconds = seconds;
        Minutes = minutes;
        Hours = hours;
        Days = days;
        DateTime dateNow = DateTime.Now;
        // Days fold into hours, and TimeSpan carries any overflow, so (30, 0, 2, 1) fires 26 h 0
        // min 30 s after construction.
        _fireDate = dateNow + new TimeSpan(Hours + Days * 24, Minutes, Seconds);
        Debug.Log("NOTIFICATION TIME CONSTRUCTOR:" + _fireDate);
    }
    
    public DateTime GetFireDateTime()
    {
        return _fireDate;
    }
}
