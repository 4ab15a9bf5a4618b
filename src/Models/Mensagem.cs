 /*
  * SQLite row type for a message. Its computed properties turn msg_lida and msg_dta_cad into
  * display values: a colour, an icon, an alignment, a sender line and an elapsed-time text. The
  * colour reads msg_lida as "S" or "N", while the icon, alignment and sender read it as "E" or
  * "R". Any other value falls back to each property's default. Every computed property has an
  * empty setter, so assignments are discarded and each read recomputes.
  */
 using SQLite;

namespace ZenroRix.Models
{
    public class Mensagem
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int msg_tipo { get; set; }
        public int msg_id { get; set; }
        public string msg_data { get; set; }
        public string msg_usr_login { get; set; }
        public string msg_title { get; set; }
        public string msg_texto { get; set; }
        public string msg_lida { get; set; }
        public int msg_usr_id_d { get; set; }
        public int msg_usr_id { get; set; }
        public string msg_dta_cad { get; set; }


        /// <summary>
        /// "S" gives "#f5fffa" and "N" gives "#ffffe0". Anything else, including null, keeps
        /// "#f1f1f1".
        /// </summary>
        public string flag_cor {
            get {
                string _ret = "#f1f1f1";
                try
                {
                    if (msg_lida == "S")
                    {
                        _ret = "#f5fffa";
                    }
                   
                    if (msg_lida == "N")
                    {
                        _ret = "#ffffe0";
                    }
                }
                catch (Exception)
                {
                }
                return _ret;
            }
            set { }
        }

        /// <summary>
        /// Only "R" changes the result. "E", null and every other code give "call_made.png".
        /// </summary>
        public string flag_image
        {
            get
            {
                string _ret = "call_made.png";
                try
                {
                    if (msg_lida == "E")
                    {
                        _ret = "call_made.png";
                    }

                    if (msg_lida == "R")
                    {
                        _ret = "call_received.png";
                    }                    
                }
                catch (Exception)
                {
                }
                return _ret;
            }
            set { }
        }


        /// <summary>
        /// Returns "End" for "R" and "Start" for every other value.
        /// </summary>
        public string text_align
        {
            get
            {
                string _ret = "Start";
                try
                {
                    if (msg_lida == "E")
                    {
                        _ret = "Start";
                    }

                    if (msg_lida == "R")
                    {
                        _ret = "End";
                    }
                }
                catch (Exception)
                {
                }
                return _ret;
            }
            set { }
        }
        
        /// <summary>
        /// For "R" the login follows "&lt; ", so login "ab" gives "&lt; ab" and a null login gives
        /// "&lt; ". Every other code gives "&gt; (eu)".
        /// </summary>
        public string text_sender
        {
            get
            {
                string _ret = "> (eu)";
                try
                {
                    if (msg_lida == "E")
                    {
                        _ret = "> (eu)";
                    }

                    if (msg_lida == "R")
                    {
                        _ret = "< " + msg_usr_login;
                    }                    
                }
                catch (Exception)
                {
                }
                return _ret;
            }
            set { }
        }

        /// <summary>
        /// Parses msg_dta_cad with DateTime.Parse under the current culture and picks the largest
        /// unit that fits, rounded by "#0". For example, 130 seconds is past 59 seconds but within
        /// 59 minutes, so 2.17 shows as "2 min". Thirty hours is past 24, so it shows 1.25 days as
        /// "1 dias". Null or unparseable text returns msg_dta_cad unchanged. A timestamp later than
        /// now gives a negative span, which falls into the seconds branch.
        /// </summary>
        public string message_time
        {
            get
            {
                string _ret = msg_dta_cad;
                try
                {
                    DateTime dtmMsgPas = DateTime.Parse(msg_dta_cad);
                    TimeSpan tmspsTmp = DateTime.Now.Subtract(dtmMsgPas);
                    if (tmspsTmp.TotalSeconds <= 59)
                    {
                        _ret = tmspsTmp.TotalSeconds.ToString("#0") + " seg";
                    }
                    else if (tmspsTmp.TotalMinutes <= 59)
                    {
                        _ret = tmspsTmp.TotalMinutes.ToString("#0") + " min";
                    }
                    else if (tmspsTmp.TotalHours <= 24)
                    {
                        _ret = tmspsTmp.TotalHours.ToString("#0") + " h";
                    }
                    else
                    {
                        _ret = tmspsTmp.TotalDays.ToString("#0") + " dias";
                    }
                }
                catch (Exception)
                {
                }
                return _ret;
            }
            set { }
        }
    }

}
