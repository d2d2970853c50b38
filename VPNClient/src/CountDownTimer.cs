using System;
using System.Windows.Forms;

namespace VPNClient
{
    /// <summary>
    /// Runs a one-second countdown on a Windows Forms timer, so ticks fire on the UI thread that
    /// started it; time_stamp is decremented by 1000 per tick.
    /// </summary>
    public class CountDownTimer
    {
        private Timer countdownTimer;
        private double time_stamp; //This value will store the remaining time in milliseconds

        public event EventHandler<string> OnTimechanged;
        public event EventHandler<string> OnTimeEnd;

        /// <summary>
        /// Takes the remaining time in milliseconds, so a value of 60 expires after one tick.
        /// </summary>
        public CountDownTimer(double totalMilliseconds)
        {
            time_stamp = totalMilliseconds;
        }

        public void StartCountDownTimer()
        {
            // A new timer is created on each start; calling start twice without a stop leaves the
            // first timer running and replaced in the field.
            countdownTimer = new Timer();
            countdownTimer.Tick += new EventHandler(timer_Tick);
            // Set the interval to 1 second
            countdownTimer.Interval = 1000;
            countdownTimer.Start();
        }

        public void SimpleStartCountDownTimer()
        {
            countdownTimer = new Timer();
            countdownTimer.Tick += new EventHandler(simple_timer_Tick);
            // Set the interval to 1 second
            countdownTimer.Interval = 1000;
            countdownTimer.Start();
        }

        /// <summary>
        /// Safe to call repeatedly; a null timer means already stopped.
        /// </summary>
        public void StopCountDownTimer()
        {
            if (countdownTimer != null)
            {
                countdownTimer.Stop();
                countdownTimer = null;
            }
        }

        public void SimpleStopCountDownTimer()
        {
            StopCountDownTimer();
        }

        /// <summary>
        /// Stops first so only one timer ticks against the new remaining time.
        /// </summary>
        public void SimpleRestartCountDownTimer(double totalMilliseconds)
        {
            SimpleStopCountDownTimer();
            time_stamp = totalMilliseconds;
            SimpleStartCountDownTimer();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            if(time_stamp > 0)
            {
                // Split the remaining time into years, months, days, hours, minutes and seconds
                var ts_date = new DateTime().AddMilliseconds(time_stamp);
                var sTempVPNTime = string.Format("{0}Y, {1}M ,{2}D, {3}H, {4}M, {5}S", ts_date.Year - 1, ts_date.Month - 1, ts_date.Day - 1, ts_date.Hour, ts_date.Minute, ts_date.Second);

                // Invoke without a null check throws if no handler is attached to OnTimechanged.
                this.OnTimechanged.Invoke(this, sTempVPNTime);
                time_stamp -= 1000;
            }
            else
            {
                // An empty string signals expiry to the listener before the timer stops.
                this.OnTimechanged.Invoke(this, "");

                StopCountDownTimer();
                time_stamp = 0;
                //it is expired
            }
        }

        private void simple_timer_Tick(object sender, EventArgs e)
        {
            if (time_stamp > 0)
            {
                time_stamp -= 1000;
            }
            else
            {
                // OnTimeEnd fires one tick after time_stamp reaches zero, and throws if no handler
                // is attached.
                StopCountDownTimer();
                time_stamp = 0;
                //it is expired
                this.OnTimeEnd.Invoke(this, "Time_up");
            }
        }
    }
}
