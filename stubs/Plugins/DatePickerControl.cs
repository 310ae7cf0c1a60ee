// Stands in for the DatePickerControl plug-in (a date picker widget): a plain stand-in holding the
// picked date.
using System;
using UnityEngine;

public class DatePickerControl : MonoBehaviour
{
    // The picked date; the picker starts on today.
    public DateTime fecha = DateTime.Today;
}
