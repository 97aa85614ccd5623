/*
 * Event-style handler signature that takes a sender and an EventArgs.
 */
using System;

namespace Com.BribeRa.Mobile.Shared.Controls
{
    public delegate void ExitHandler(object sender, EventArgs args);
}
