/*
 * Static helpers shared across the app. They cover dialogs and popups on the current page,
 * navigation pushes, network and GPS checks, tenant settings kept in Preferences, text, number and
 * date conversion, SQL text built from pipe-delimited field specs, and button gating by menu
 * entries. Popup, navigation and dialog helpers all act through Application.Current.MainPage, and
 * the popup helpers target the last page on its navigation stack, so ShowPopup and HidePopup must
 * see the same top page. SQLMount composes BuscarCOL, QuotedStr, Chr, NumeroSQL, IsDate and the
 * date formatters, and GravarLog awaits ObterPosicaoGPS before writing a log row. Most methods
 * catch every exception and return a default ("", 0, false or a new object), so a caller cannot
 * tell a failure from an empty result.
 */
using ZenroRix.Models;
using CommunityToolkit.Maui.Alerts;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Maui.Storage;
using System.Web;
using System.Net;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Graphics;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;

namespace ZenroRix.Aplicacao
{
    /// <summary>
    /// Only static members and no fields, so calls share no state here. Shared state is read from
    /// App.APPM, App.USR, App.UrlBase, the "tenant" preference and whatever DB returns.
    /// </summary>
    public class Funcoes
    {

        /// <summary>
        /// Shows a modal alert with a single "OK" button on the main page; awaiting it waits until
        /// the user closes it. Any exception, such as there being no MainPage yet, is swallowed and
        /// the task completes normally.
        /// </summary>
        public static async Task Aviso(string _message, string _title = "ATENÇÃO")
        {
            try
            {
                await Application.Current.MainPage.DisplayAlert(_title, _message, "OK");
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// A call that passes only a message binds to this overload, because C# prefers a candidate
        /// that needs no default arguments. To get the modal dialog, a title must be passed as
        /// well. This one shows a CommunityToolkit snackbar and returns without waiting for it to
        /// appear or close.
        /// </summary>
        public static void Aviso(string _message)
        {
            try
            {
                Application.Current.MainPage.DisplaySnackbar(_message);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Same dialog as the async Aviso, but an exception's message is written to the console
        /// instead of being dropped silently.
        /// </summary>
        public static async Task Mensagem(string _message, string _title = "ATENÇÃO")
        {
            try
            {
                await Application.Current.MainPage.DisplayAlert(_title, _message, "OK");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Scales a height by the screen's pixel height over 768. Example: a 1080 px display gives
        /// 1080 / 768 = 1.40625, so 500 becomes 703 after truncation toward zero. If the display
        /// info cannot be read, the input comes back unchanged.
        /// </summary>
        public static int ResizeWindow(int _height)
        {
            int _ret = _height; // Altura Padrão
            try
            {
                double smallerSideScale = DeviceDisplay.Current.MainDisplayInfo.Height / 768.0;

                // Heights are only ever enlarged: screens of 768 px or less give a scale of 1 or
                // less, and the input is returned as is.
                if (smallerSideScale > 1)
                {
                    _ret = (int)(_height * smallerSideScale);
                }



            }
            catch (Exception ex) { }

            return _ret;
        }



        /************************************************************************/
        /* Exibe Popup - Community - VERSAO 2                                   */
        /* Uso: Exibe popup dentro de uma página.                               */
        /* Parâmetros:                                                          */
        /* Retorno: Nenhum                                                      */
        /************************************************************************/
        public static void ShowPopupPage(CommunityToolkit.Maui.Views.Popup _popup)
        {
            try
            {
                // The last page on MainPage's navigation stack is the visible one. An empty stack
                // gives null, neither type test matches, and nothing is shown. Pages of any other
                // type are skipped in the same silent way.
                var _page = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
                if (_page is ContentPage)
                {
                    (_page as ContentPage).ShowPopup(_popup);
                }

                if (_page is TabbedPage)
                {
                    (_page as TabbedPage).ShowPopup(_popup);
                }


            }
            catch (Exception ex) { }
        }


        /************************************************************************/
        /* Exibe Popup - Community - Versao 1                                   */
        /* Uso: Exibe popup                                                     */
        /* Parâmetros:                                                          */
        /* Retorno: Nenhum                                                      */
        /************************************************************************/
        public static void ShowPopup(string _message = "", string _status = "", bool lShowLoading = true, bool lDismiss = true)
        {
            // Builds a fixed white card with black text: an optional spinner, a bold message and a
            // status line stacked with 20 units of spacing. lShowLoading both shows the spinner
            // and starts its animation. lDismiss lets a tap outside close the popup. Otherwise it
            // stays open until HidePopup finds and closes it.
            try
            {
                // Read before building, so the card is created even when there is no page to show
                // it on. In that case it is simply discarded.
                var _page = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();

                Color background = Colors.White;
                Color textColor = Colors.Black;

                //*** LOADING ***
                var loading = new ActivityIndicator
                {
                    HorizontalOptions = LayoutOptions.Center,
                    IsVisible = lShowLoading,
                    IsRunning = lShowLoading,
                    Color = textColor
                };

                //*** MESSAGE ***
                var message = new Label
                {
                    Text = _message,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = textColor,
                    HorizontalOptions = LayoutOptions.Center
                };

                //*** STATUS ***
                var status = new Label
                {
                    Text = _status,
                    TextColor = textColor,
                    HorizontalOptions = LayoutOptions.Center
                };

                //*** BACKGROUND ***
                var _popup = new PagePopup
                {

                    CanBeDismissedByTappingOutsideOfPopup = lDismiss,
                    Content = new VerticalStackLayout
                    {
                        VerticalOptions = LayoutOptions.Fill,
                        HorizontalOptions = LayoutOptions.Fill,
                        BackgroundColor = background,
                        Spacing = 20,
                        Padding = new Thickness(60, 60),
                        Children =
                        {
                            loading,
                            message,
                            status
                        }
                    }
                };

                // Same dispatch as ShowPopupPage. ShowPopup returns as soon as the popup is
                // requested and does not wait for it to close.
                if (_page is ContentPage)
                {
                    (_page as ContentPage).ShowPopup(_popup);
                }

                if (_page is TabbedPage)
                {
                    (_page as TabbedPage).ShowPopup(_popup);
                }


            }
            catch (Exception ex) { }
        }


        /************************************************************************/
        /* Oculta Popup - Community - Versao 1                                  */
        /* Uso: Oculta popup                                                    */
        /* Parâmetros:                                                          */
        /* Retorno: Nenhum                                                      */
        /************************************************************************/
        public static void HidePopup()
        {
            try
            {
                // Searches only the top page's visual descendants. With an empty stack, _page is
                // null, the call throws, the exception is caught and nothing is closed.
                var _page = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
                foreach (var visual in _page.GetVisualTreeDescendants())
                {
                    if (visual is PagePopup)
                    {
                        (visual as PagePopup).Close();
                        // Closes only the first PagePopup found. With two open, a second HidePopup
                        // call is needed for the other one.
                        break;
                    }
                }

            }
            catch (Exception ex) { }
        }




        /// <summary>
        /// Pushes onto MainPage's stack, which is the stack the popup helpers read, so the pushed
        /// page becomes their target. Any exception from PushAsync is swallowed, so the caller
        /// cannot tell whether the navigation happened.
        /// </summary>
        public static async Task NavigateTo(Microsoft.Maui.Controls.ContentPage _page)
        {
            try
            {
                await Application.Current.MainPage.Navigation.PushAsync(_page);
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Same push for a TabbedPage. ShowPopupPage, ShowPopup and HidePopup also handle a
        /// TabbedPage on top.
        /// </summary>
        public static async Task NavigateTo(Microsoft.Maui.Controls.TabbedPage _page)
        {
            try
            {
                await Application.Current.MainPage.Navigation.PushAsync(_page);
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Returns true for "SIM" and false for "NÃO". Because an exception also yields false,
        /// false can mean the dialog never appeared. The title comes first here, unlike Aviso and
        /// Mensagem.
        /// </summary>
        public static async Task<bool> Sn(string _title = "ATENÇÃO", string _message = "")
        {
            bool _ret = false;
            try
            {

                _ret = await Application.Current.MainPage.DisplayAlert(_title, _message, "SIM", "NÃO");
            }
            catch (Exception ex) { }
            return _ret;
        }

        /// <summary>
        /// Offers the _action entries with "Sair" as the cancel button and no destructive button.
        /// The awaited value is the text the platform returns for the choice. It is "" only when
        /// the call throws.
        /// </summary>
        public static async Task<string> Action(string _message, string[] _action)
        {
            string _ret = "";
            try
            {

                _ret = await Application.Current.MainPage.DisplayActionSheet(_message,
                                            "Sair",
                                            null,
                                            _action);

            }
            catch (Exception ex) { }
            return _ret;
        }



        /// <summary>
        /// True only when the OS reports full internet access and at least one active profile is
        /// WiFi, Cellular or Ethernet. For example, internet over a Bluetooth profile alone returns
        /// false.
        /// </summary>
        public static bool IsConnected()
        {
            bool _ret = false;

            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    var profiles = Connectivity.ConnectionProfiles;

                    // Access levels other than Internet, such as ConstrainedInternet or Local,
                    // fail the earlier test before profiles are checked.
                    if (profiles.Contains(ConnectionProfile.WiFi) || profiles.Contains(ConnectionProfile.Cellular) || profiles.Contains(ConnectionProfile.Ethernet))
                    {
                        _ret = true;
                    }
                }
            }
            catch (Exception ex) { }

            return _ret;
        }


        /// <summary>
        /// Reads the JSON stored by SetAmbiente. If the key is missing or empty, or the text fails
        /// to deserialize, a new default TenantService comes back. The JSON literal null makes
        /// Newtonsoft return null, so callers can still receive null.
        /// </summary>
        public static TenantService GetAmbiente()
        {
            TenantService _ret = new TenantService();

            try
            {
                string _tenant = Preferences.Get("tenant", string.Empty);
                if (_tenant != "")
                {
                    _ret = JsonConvert.DeserializeObject<TenantService>(_tenant);
                }
            }
            catch (System.Exception ex) { }

            return _ret;
        }

        /// <summary>
        /// Stores the string exactly as given. Nothing checks that it is TenantService JSON, so a
        /// bad value only shows up later as GetAmbiente's default object.
        /// </summary>
        public static void SetAmbiente(string _tenant)
        {
            try
            {
                Preferences.Set("tenant", _tenant);
            }
            catch (System.Exception ex) { }
        }



        /// <summary>
        /// True for null and for any object whose ToString() is "", which includes DBNull.Value.
        /// Whitespace such as " " and the number 0 count as not empty. If ToString() itself throws,
        /// the result is false.
        /// </summary>
        public static bool Vazio(object obj)
        {
            bool _ret = false;

            try
            {
                if (obj == null)
                {
                    _ret = true;
                }
                else
                {
                    if (obj.ToString() == "")
                    {
                        _ret = true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                _ret = false;
            }

            return _ret;
        }

        /// <summary>
        /// Parses with the current culture. Convert.ToDateTime returns DateTime.MinValue for a null
        /// string, so IsDate(null) is true, while "" throws FormatException and gives false.
        /// Get_Date, FDateBD, FDMY and SQLMount all rely on this test.
        /// </summary>
        public static bool IsDate(string date)
        {
            try
            {
                Convert.ToDateTime(date);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Week number with Sunday as the first weekday under CalendarWeekRule.FirstDay. The week
        /// holding the first day of the year is always week 1, and a new week starts on each Sunday
        /// after it.
        /// </summary>
        public static int SemanaAno(DateTime dtWRK)
        {
            int _ret = 0;
            try
            {
                _ret = CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(dtWRK, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
            }
            catch (System.Exception ex) { }


            return _ret;
        }

        /// <summary>
        /// Uses int.Parse with the current culture, so leading or trailing whitespace and a sign
        /// are accepted. "1.5", values beyond Int32 such as "3000000000", "" and null all give
        /// false.
        /// </summary>
        public static bool IsNumeric(string num)
        {
            try
            {
                int.Parse(num);
                return true;
            }
            catch
            {
                return false;
            }


        }

        /// <summary>
        /// Checks only for Saturday and Sunday. Holidays are not considered, matching the weekend
        /// skipping in DiasUteis.
        /// </summary>
        public static bool IsWorkDay(DateTime dDtaRef)
        {
            bool _ret = true;
            if (dDtaRef.DayOfWeek == DayOfWeek.Saturday)
            {
                _ret = false;
            }
            if (dDtaRef.DayOfWeek == DayOfWeek.Sunday)
            {
                _ret = false;
            }
            return _ret;
        }

        /// <summary>
        /// Converts any object to text and HTML-decodes it, so "a &amp;amp; b" becomes "a &amp; b".
        /// null, and any exception, give "".
        /// </summary>
        public static string Get_Str(object obj)
        {
            string _ret = "";
            try
            {
                if (obj != null)
                {
                    string sVal = obj.ToString();

                    // Encoding to UTF-8 and back returns the same text for well-formed strings.
                    // Only unpaired surrogates change, because they turn into the U+FFFD
                    // replacement character.
                    var encoding1 = System.Text.Encoding.UTF8;
                    byte[] bytes1234 = encoding1.GetBytes(sVal);
                    sVal = encoding1.GetString(bytes1234, 0, bytes1234.Length);
                    _ret = System.Net.WebUtility.HtmlDecode(sVal);
                }
                else
                {
                    _ret = "";
                }

            }
            catch (System.Exception ex)
            {
                _ret = "";
            }

            return _ret;
        }

        /// <summary>
        /// Cuts to tam characters before decoding, so decoded entities can make the result shorter
        /// than tam. An entity cut in half stays literal. Example: "a&amp;amp;b" with tam 3 becomes
        /// "a&amp;a". A negative tam makes Substring throw and gives "".
        /// </summary>
        public static string Get_Str(object obj, Int32 tam)
        {
            string _ret = "";
            try
            {
                if (obj != null)
                {
                    if (obj.ToString().Length > tam)
                    {
                        _ret = System.Net.WebUtility.HtmlDecode(obj.ToString().Substring(0, tam));
                    }
                    else
                    {
                        _ret = System.Net.WebUtility.HtmlDecode(obj.ToString());
                    }
                }
                else
                {
                    _ret = "";
                }

            }
            catch (System.Exception ex)
            {
                _ret = "";
            }

            return _ret;
        }

        /// <summary>
        /// Splits vlr on each character of sep, not on sep as a whole string, and returns field
        /// pos. Example: ("a;b;c", ";", 1) gives "b".
        /// </summary>
        public static string BuscarCol(string vlr, string sep, int pos)
        {
            string _ret = vlr;
            try
            {
                char[] c = sep.ToCharArray();
                string[] al = vlr.Split(c);



                _ret = al[pos];

            }
            catch (System.Exception ex)
            {
                // On a bad index or null input, the exception's message text is returned instead
                // of "". BuscarCOL below returns "" in that case and takes its arguments in a
                // different order.
                _ret = ex.Message;
            }

            return _ret;

        }

        /// <summary>
        /// Strips spaces and the punctuation . / - \ ; : * + ' ( ) $ %. Example: "12.345/67-8"
        /// becomes "12345678". A null input makes the first Replace throw, and null is returned.
        /// RemoveMascara further down removes a smaller set.
        /// </summary>
        public static string RemoverMascara(string texto)
        {
            string xText = texto;
            try
            {
                xText = xText.Replace(" ", "");
                xText = xText.Replace(".", "");
                xText = xText.Replace("/", "");
                xText = xText.Replace("-", "");
                xText = xText.Replace("\\", "");
                xText = xText.Replace(";", "");
                xText = xText.Replace(":", "");
                xText = xText.Replace("*", "");
                xText = xText.Replace("+", "");
                xText = xText.Replace("'", "");
                xText = xText.Replace(")", "");
                xText = xText.Replace("(", "");
                xText = xText.Replace("$", "");
                xText = xText.Replace("%", "");

            }
            catch (System.Exception ex)
            {
            }

            return xText;
        }

        /// <summary>
        /// Left-pads with zeros to tam characters. Example: ("42", 5) gives "00042". Text already
        /// tam long or longer is returned unchanged and never cut. A null text, or a negative tam,
        /// returns the input as is.
        /// </summary>
        public static string CompZeros(string texto, int tam)
        {
            string xText = texto;
            try
            {
                char zero = '0';
                xText = texto.PadLeft(tam, zero);

            }
            catch (System.Exception ex)
            {
            }

            return xText;
        }

        /// <summary>
        /// Formats a parseable date with mask, which defaults to dd/MM/yyyy when empty or null.
        /// Text that IsDate rejects gives "", and so does null.
        /// </summary>
        public static string Get_Date(object obj, string mask = "")
        {
            string _ret = "";
            try
            {
                if (Vazio(mask))
                {
                    mask = "dd/MM/yyyy";
                }
                if (obj != null)
                {
                    if (IsDate(obj.ToString()))
                    {
                        _ret = DateTime.Parse(obj.ToString()).ToString(mask);
                        // Blanks DateTime.MinValue, but only when the formatted text equals this
                        // literal, which happens with the default mask. With a mask such as
                        // yyyy-MM-dd, MinValue comes out as "0001-01-01".
                        if (_ret == "01/01/0001")
                        {
                            _ret = "";
                        }
                    }
                }
                else
                {
                    _ret = "";
                }

            }
            catch (System.Exception ex)
            {
                _ret = "";
            }

            return _ret;
        }

        /// <summary>
        /// Parses ToString() with the current culture; under a culture whose decimal separator is a
        /// comma, "1,5" gives 1.5. Unparseable text and null both give 0, so 0 does not tell them
        /// apart.
        /// </summary>
        public static double Get_Number(object obj)
        {
            double _ret = 0;
            try
            {
                if (obj != null)
                {
                    _ret = double.Parse(obj.ToString());
                }
                else
                {
                    _ret = 0;
                }

            }
            catch (System.Exception ex)
            {
                _ret = 0;
            }

            return _ret;
        }

        /// <summary>
        /// int.Parse of ToString(), so "7" gives 7 but "7.0", "7,5" and values beyond Int32 give 0,
        /// as does null.
        /// </summary>
        public static int Get_Int(object obj)
        {
            int _ret = 0;
            try
            {
                if (obj != null)
                {
                    _ret = int.Parse(obj.ToString());
                }
                else
                {
                    _ret = 0;
                }

            }
            catch (System.Exception ex)
            {
                _ret = 0;
            }

            return _ret;
        }

        public static string Get_Parametro(string _tabela, string _campo)
        {
            string _ret = "";
            try
            {
                // Materializes every Parametro row from DB.GetTable before filtering in memory.
                // With no match, FirstOrDefault is null, reading sys_valor throws, and "" is
                // returned.
                _ret = Funcoes.Get_Str(DB.GetTable<Parametro>().ToList().Where(p => p.sys_tabela == _tabela && p.sys_campo == _campo).ToList().FirstOrDefault().sys_valor);

            }
            catch (Exception ex) { }

            return _ret;
        }

        /// <summary>
        /// Looks up a value in a list already loaded by the caller. The first row whose table and
        /// field match exactly (case-sensitive) wins. No match gives Get_Str(null) = "", and a null
        /// list throws at Any() and also gives "".
        /// </summary>
        public static string Get_ParSys(List<Parametro> _parametro, string _table, string _campo)
        {
            string _ret = "";
            try
            {
                if (_parametro.Any())
                {
                    _ret = Funcoes.Get_Str(_parametro.Where(x => x.sys_tabela == _table && x.sys_campo == _campo).Select(x => x.sys_valor).FirstOrDefault());
                }
            }
            catch (Exception ex)
            {
                _ret = "";
            }
            return _ret;
        }

        /// <summary>
        /// Same lookup as Get_ParSys for per-user rows, keyed by user id and field name. Duplicates
        /// resolve to the first in list order.
        /// </summary>
        public static string Get_ParUsr(List<ParametroUsuario> _parametro, int _usr_id, string _campo)
        {
            string _ret = "";
            try
            {
                if (_parametro.Any())
                {
                    _ret = Funcoes.Get_Str(_parametro.Where(x => x.pusr_usr_id == _usr_id && x.pusr_campo == _campo).Select(x => x.pusr_valor).FirstOrDefault());
                }
            }
            catch (Exception ex)
            {
                _ret = "";
            }
            return _ret;
        }

        /// <summary>
        /// Replaces every comma with a dot, so "12,5" becomes "12.5". Nothing is validated; text
        /// passes through otherwise unchanged, and null gives "0". SQLMount uses the stricter
        /// NumeroSQL instead.
        /// </summary>
        public static string FNumDB(object obj)
        {
            string _ret = "0";
            try
            {
                if (obj != null)
                {
                    _ret = obj.ToString().Replace(",", ".");

                }
                else
                {
                    _ret = "0";
                }

            }
            catch (System.Exception ex)
            {
                _ret = "0";
            }

            return _ret;
        }

        /// <summary>
        /// Returns the date as "yyyy-MM-dd HH:mm:ss" after a current-culture parse, keeping any
        /// time part. Text that IsDate rejects, and null, give "".
        /// </summary>
        public static string FDateBD(object obj)
        {
            string _ret = "";
            try
            {
                if (obj != null)
                {
                    if (IsDate(obj.ToString()))
                    {
                        _ret = Convert.ToDateTime(obj.ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                    }
                }
                else
                {
                    _ret = "";
                }

            }
            catch (System.Exception ex)
            {
                _ret = "";
            }

            return _ret;
        }

        /// <summary>
        /// Accepts anything parseable as a date. Otherwise it falls back to treating the text as a
        /// compact year-month-day value.
        /// </summary>
        public static string FDMY(object obj)
        {
            string _ret = "";
            try
            {
                if (obj != null)
                {
                    if (IsDate(obj.ToString()))
                    {
                        _ret = Convert.ToDateTime(obj.ToString()).ToString("dd/MM/yyyy");
                    }
                    else
                    {
                        // obj.ToString() has static type string, so this calls the FDMY(string)
                        // overload rather than recursing into this one.
                        _ret = FDMY(obj.ToString());
                    }
                }
                else
                {
                    _ret = "";
                }

            }
            catch (System.Exception ex)
            {
                _ret = "";
            }

            return _ret;
        }

        /// <summary>
        /// Expects eight digits in year, month, day order once RemoveMascara has taken out spaces,
        /// dots, slashes, hyphens and brackets. YYYY-MM-DD thus becomes YYYYMMDD and then
        /// DD/MM/YYYY.
        /// </summary>
        public static string FDMY(string obj)
        {
            string _ret = "";
            try
            {
                if (obj != null)
                {
                    obj = RemoveMascara(obj);
                    // Positions are fixed: characters 6-7 are the day, 4-5 the month and 0-3 the
                    // year. Fewer than eight characters make Substring throw and give "". No check
                    // is made that the pieces form a valid date.
                    _ret = obj.Substring(6, 2) + '/' + obj.Substring(4, 2) + '/' + obj.Substring(0, 4);
                }
                else
                {
                    _ret = "";
                }

            }
            catch (System.Exception ex)
            {
                _ret = "";
            }

            return _ret;
        }

        /// <summary>
        /// Produces exactly the same "yyyy-MM-dd HH:mm:ss" text as FDateBD. SQLMount uses this one
        /// for its T and H field types.
        /// </summary>
        public static string FDateHourBD(object obj)
        {
            string _ret = "";
            try
            {
                if (obj != null)
                {
                    if (IsDate(obj.ToString()))
                    {
                        _ret = Convert.ToDateTime(obj.ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                    }
                }
                else
                {
                    _ret = "";
                }

            }
            catch (System.Exception ex)
            {
                _ret = "";
            }

            return _ret;
        }

        /// <summary>
        /// Adds DaysInc business days by widening the span for each weekend day it meets. Trace
        /// from a Thursday with 2: x=1 is Friday; x=2 is Saturday, so nDays=3; x=3 is Sunday, so
        /// nDays=4; x=4 is Monday. The result is Thursday+4, a Monday. The time of day is kept.
        /// </summary>
        public static DateTime DiasUteis(DateTime dDtaRef, double DaysInc)
        {
            DateTime _ret = dDtaRef;
            try
            {
                double nDays = DaysInc;
                // The bound nDays is re-read on each pass, so every weekend day found pushes the
                // loop one day further. This is how skipped days are replaced.
                for (int x = 1; x <= nDays; x++)
                {
                    DateTime dWRK = dDtaRef.AddDays(x);

                    if (dWRK.DayOfWeek == DayOfWeek.Saturday)
                    {
                        nDays++;
                    }
                    if (dWRK.DayOfWeek == DayOfWeek.Sunday)
                    {
                        nDays++;
                    }
                }

                // Covers a result that still lands on a weekend, for example a Saturday start with
                // 0 days. The loop does not run, Saturday gets +2 and Monday comes back. Sunday
                // gets +1.
                if (dDtaRef.AddDays(nDays).DayOfWeek == DayOfWeek.Saturday)
                {
                    nDays = nDays + 2;
                }
                if (dDtaRef.AddDays(nDays).DayOfWeek == DayOfWeek.Sunday)
                {
                    nDays++;
                }

                _ret = dDtaRef.AddDays(nDays);

            }
            catch (System.Exception ex) { }

            return _ret;
        }

        /// <summary>
        /// Subtracts day-1 days, so day 15 minus 14 gives day 1 of the same month, keeping the time
        /// of day.
        /// </summary>
        public static DateTime FirstDayInMonth(DateTime dDtaRef)
        {
            DateTime _ret = dDtaRef;
            try
            {
                int dia = dDtaRef.Day;
                _ret = _ret.AddDays(dia * -1 + 1);
            }
            catch (System.Exception ex) { }
            return _ret;
        }


        public static DateTime LastDayInMonth(DateTime dDtaRef)
        {
            DateTime _ret = dDtaRef;
            try
            {
                // In the last month of the DateTime range, AddMonths(1) throws and the input date
                // is returned unchanged.
                int dia = dDtaRef.Day;
                // Goes back to day 1, one month forward, then back one day. Example: 15 Mar gives
                // 1 Mar, then 1 Apr, then 31 Mar. The time of day is kept.
                _ret = _ret.AddDays(dia * -1 + 1).AddMonths(1).AddDays(-1);
            }
            catch (System.Exception ex) { }
            return _ret;
        }

        /// <summary>
        /// Takes the first numChar characters of a new GUID in its 36-character hyphenated form and
        /// uppercases them. Up to 8 gives pure hex; beyond that a hyphen is included. Values over
        /// 36, or negative ones, throw because there is no try here.
        /// </summary>
        public static string GerarToken(int numChar)
        {
            return System.Guid.NewGuid().ToString().Substring(0, numChar).ToUpper();
        }

        /// <summary>
        /// Wraps the text in single quotes without touching apostrophes inside it. Callers handle
        /// those: SQLMount turns them into spaces and PreparaLista_EC doubles them. null gives
        /// "''".
        /// </summary>
        public static string QuotedStr(String s_VLR)
        {
            try { return "'" + s_VLR + "'"; }
            catch (System.Exception ex) { return s_VLR; }
        }

        /// <summary>
        /// Splits on s_SEP as a whole string and returns field n_POS. Example: ("C|*|id|7", 2, "|")
        /// gives "id". An index past the end, or null input, gives "".
        /// </summary>
        public static string BuscarCOL(String s_VLR, Int32 n_POS, String s_SEP)
        {
            try { return s_VLR.Split(s_SEP).GetValue(n_POS).ToString(); }
            catch (System.Exception ex) { return ""; }
        }

        /// <summary>
        /// Selects the first item whose first field, split on any character of sep, equals vlr.
        /// Example: with sep "|", item "10|Item" matches vlr "10". With no match, the current
        /// selection is left as it was.
        /// </summary>
        public static void PosicionaPicker(Picker obj, string sep, string vlr)
        {
            try
            {
                int n = 0;
                foreach (string item in obj.Items)
                {
                    string[] campos = item.Split(sep.ToCharArray());
                    if (campos[0] == vlr)
                    {
                        obj.SelectedIndex = n;
                        break;
                    }
                    else
                    {
                        n++;
                    }
                }
            }
            catch (System.Exception ex)
            {
            }
        }

        public static void PosicionaPicker(Picker obj, string vlr = "")
        {
            try
            {
                int n = 0;
                // Clears the selection first, so a value that matches nothing leads to the
                // fallback below rather than keeping the old choice.
                obj.SelectedItem = null;
                {
                    foreach (string item in obj.Items)
                    {
                        // Both sides are trimmed, and vlr also goes through Get_Str, so HTML
                        // entities in vlr are decoded before comparing. null becomes "".
                        if (item.Trim() == Funcoes.Get_Str(vlr).Trim())
                        {
                            obj.SelectedIndex = n;
                            break;
                        }
                        else
                        {
                            n++;
                        }
                    }
                }

                // With no match the first item is selected. An empty vlr therefore also selects
                // index 0 unless an item is blank.
                if (obj.SelectedItem == null)
                {
                    obj.SelectedIndex = 0;
                }
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Returns a new dictionary with one entry. Unlike most methods here, the catch rethrows,
        /// so a null key's ArgumentNullException reaches the caller.
        /// </summary>
        public static Dictionary<string, string> CriaLog(string _key, string _value)
        {
            Dictionary<string, string> _log = new Dictionary<string, string>();
            try
            {
                _log = new Dictionary<string, string>()
                {
                    { _key, _value }
                };
            }
            catch (System.Exception ex)
            {
                throw;
            }

            return _log;
        }

        /// <summary>
        /// Maps a byte to the character with the same code under ISO-8859-1. For example, 10 gives
        /// line feed, 32 gives space and 39 gives the apostrophe used by SQLMount.
        /// </summary>
        public static char Chr(byte src)
        {
            return Encoding.GetEncoding("iso-8859-1").GetChars(new[] { src })[0];
        }

        /// <summary>
        /// Accepts a comma or a dot as the decimal mark, parses with the invariant culture and no
        /// thousands grouping, and writes the number back in invariant form. "12,5" gives "12.5",
        /// "1e3" gives "1000", and "1.234,5", "abc", null or an out-of-range value that parses to
        /// infinity give the text NULL.
        /// </summary>
        private static string NumeroSQL(string s_VAL)
        {
            double d;
            if (s_VAL != null && double.TryParse(s_VAL.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out d) && double.IsFinite(d))
            {
                return d.ToString(CultureInfo.InvariantCulture);
            }
            return "NULL";
        }

        /// <summary>
        /// Builds INSERT, UPDATE or DELETE text from entries "TYPE|WHERE|FIELD|VALUE". TYPE C or P
        /// is quoted text, N a number, D a date, and T or H a date-time. A WHERE of "*" makes the
        /// entry a condition. An action other than these three, or any exception, gives "". Every
        /// fragment ends with a line feed.
        /// </summary>
        public static String SQLMount(String s_TABLE, String s_ACTION, IList<String> ilSQL)
        {

            string _ret = "";

            try
            {
                String s_SQL = "";

                // Example: entries "C||col_a|abc" and "N||col_b|1,5" for table t give "INSERT INTO
                // t(col_a\n,col_b\n) VALUES(\n'abc'\n,1.5\n)". The WHERE column is ignored for
                // INSERT.
                if (s_ACTION == "INSERT")
                {

                    s_SQL = "INSERT INTO " + s_TABLE + "(";

                    // The column list is written first, in list order. The values loop below must
                    // follow the same order so each value lands under its column.
                    for (int s_I = 0; s_I <= ilSQL.Count - 1; s_I++)
                    {
                        string s_FIELD = Funcoes.BuscarCOL(ilSQL[s_I].ToString(), 2, "|");
                        s_SQL = s_SQL + (s_I > 0 ? "," : "") + s_FIELD + Funcoes.Chr(10);
                    }

                    s_SQL = s_SQL + ") VALUES(" + Funcoes.Chr(10);

                    for (int s_I = 0; s_I <= ilSQL.Count - 1; s_I++)
                    {
                        string s_KEY = Funcoes.BuscarCOL(ilSQL[s_I].ToString(), 0, "|");
                        // Apostrophes in values are replaced by spaces before quoting. Example:
                        // "d'x" is stored as "d x".
                        string s_VAL = Funcoes.BuscarCOL(ilSQL[s_I].ToString(), 3, "|").Replace(Funcoes.Chr(39), Funcoes.Chr(32));

                        // STRING
                        if (s_KEY == "C")
                        {
                            s_SQL = s_SQL + (s_I > 0 ? "," : "") + Funcoes.QuotedStr(s_VAL) + Funcoes.Chr(10);
                        }

                        // STRING CEP
                        if (s_KEY == "P")
                        {
                            s_SQL = s_SQL + (s_I > 0 ? "," : "") + Funcoes.QuotedStr(s_VAL) + Funcoes.Chr(10);
                        }

                        // NUMBER
                        if (s_KEY == "N")
                        {
                            // An empty N value becomes NULL, and a non-numeric one also becomes
                            // NULL through NumeroSQL.
                            if (!Funcoes.Vazio(s_VAL))
                            {
                                s_SQL = s_SQL + (s_I > 0 ? "," : "") + NumeroSQL(s_VAL) + Funcoes.Chr(10);
                            }
                            else
                            {
                                s_SQL = s_SQL + (s_I > 0 ? "," : "") + "NULL" + Funcoes.Chr(10);
                            }
                        }

                        // DATE DDMMYYYY
                        if (s_KEY == "D")
                        {
                            // D, T and H values that IsDate rejects are written as NULL. Accepted
                            // ones are written as a quoted "yyyy-MM-dd HH:mm:ss" text.
                            if (Funcoes.IsDate(s_VAL))
                            {
                                s_SQL = s_SQL + (s_I > 0 ? "," : "") + Funcoes.QuotedStr(Funcoes.FDateBD(s_VAL)) + Funcoes.Chr(10);
                            }
                            else
                            {
                                s_SQL = s_SQL + (s_I > 0 ? "," : "") + "NULL" + Funcoes.Chr(10);
                            }
                        }

                        // DATETIME DDMMYYYY HH24:MI:SS
                        if (s_KEY == "T")
                        {
                            if (Funcoes.IsDate(s_VAL))
                            {
                                s_SQL = s_SQL + (s_I > 0 ? "," : "") + Funcoes.QuotedStr(Funcoes.FDateHourBD(s_VAL)) + Funcoes.Chr(10);
                            }
                            else
                            {
                                s_SQL = s_SQL + (s_I > 0 ? "," : "") + "NULL" + Funcoes.Chr(10);
                            }
                        }

                        // DATETIME YYYYMMDD HH24:MI:SS
                        if (s_KEY == "H")
                        {
                            if (Funcoes.IsDate(s_VAL))
                            {
                                s_SQL = s_SQL + (s_I > 0 ? "," : "") + Funcoes.QuotedStr(Funcoes.FDateHourBD(s_VAL)) + Funcoes.Chr(10);
                            }
                            else
                            {
                                s_SQL = s_SQL + (s_I > 0 ? "," : "") + "NULL" + Funcoes.Chr(10);
                            }
                        }
                    }

                    s_SQL = s_SQL + ")";
                }
                // Every entry goes into SET, including condition entries, and entries marked "*"
                // are also ANDed into WHERE. Example: "N|*|id|7" and "C||col_a|abc" give "UPDATE t
                // SET id=7\n,col_a='abc'\n WHERE id=7\n".
                if (s_ACTION == "UPDATE")
                {
                    s_SQL = "UPDATE " + s_TABLE + " SET ";

                    string s_WHR = "";
                    // Counts the conditions added so far, so "AND " goes only before the second
                    // and later ones. It follows the previous fragment's line feed.
                    int s_QTWHR = 0;
                    for (int s_I = 0; s_I <= ilSQL.Count - 1; s_I++)
                    {

                        String s_KEY = Funcoes.BuscarCOL(ilSQL[s_I].ToString(), 0, "|");
                        String s_WHR_FIELD = Funcoes.BuscarCOL(ilSQL[s_I].ToString(), 1, "|");
                        String s_FIELD = Funcoes.BuscarCOL(ilSQL[s_I].ToString(), 2, "|");
                        string s_VAL = Funcoes.BuscarCOL(ilSQL[s_I].ToString(), 3, "|").Replace(Funcoes.Chr(39), Funcoes.Chr(32));

                        // STRING
                        if (s_KEY == "C")
                        {
                            if (s_WHR_FIELD == "*")
                            {
                                s_WHR = s_WHR + (s_QTWHR != 0 ? "AND " : "") + s_FIELD + "=" + Funcoes.QuotedStr(s_VAL) + Funcoes.Chr(10);
                                s_QTWHR++;
                            }
                            s_SQL = s_SQL + (s_I > 0 ? "," : "") + s_FIELD + "=" + Funcoes.QuotedStr(s_VAL) + Funcoes.Chr(10);
                        }

                        // STRING CEP
                        if (s_KEY == "P")
                        {
                            if (s_WHR_FIELD == "*")
                            {
                                s_WHR = s_WHR + (s_QTWHR != 0 ? "AND " : "") + s_FIELD + "=" + Funcoes.QuotedStr(s_VAL) + Funcoes.Chr(10);
                                s_QTWHR++;
                            }
                            s_SQL = s_SQL + (s_I > 0 ? "," : "") + s_FIELD + "=" + Funcoes.QuotedStr(s_VAL) + Funcoes.Chr(10);
                        }

                        //NUMBER
                        if (s_KEY == "N")
                        {
                            if (s_WHR_FIELD == "*")
                            {
                                // In a condition, an empty or non-numeric value becomes
                                // "field=NULL", because NumeroSQL returns NULL for it.
                                s_WHR = s_WHR + (s_QTWHR != 0 ? "AND " : "") + s_FIELD + "=" + NumeroSQL(s_VAL) + Funcoes.Chr(10);
                                s_QTWHR++;
                            }

                            if (!Funcoes.Vazio(s_VAL))
                            {
                                s_SQL = s_SQL + (s_I > 0 ? "," : "") + s_FIELD + "=" + NumeroSQL(s_VAL) + Funcoes.Chr(10);
                            }
                            else
                            {
                                s_SQL = s_SQL + (s_I > 0 ? "," : "") + s_FIELD + "=NULL" + Funcoes.Chr(10);
                            }
                        }

                        // DATE DDMMYYYY
                        if (s_KEY == "D")
                        {
                            if (s_WHR_FIELD == "*")
                            {
                                // A date condition whose value IsDate rejects compares against ''
                                // because FDateBD returns "". The SET part of the same entry uses
                                // NULL instead.
                                s_WHR = s_WHR + (s_QTWHR != 0 ? "AND " : "") + s_FIELD + "=" + Funcoes.QuotedStr(Funcoes.FDateBD(s_VAL)) + Funcoes.Chr(10);
                                s_QTWHR++;
                            }

                            if (Funcoes.IsDate(s_VAL))
                            {
                                s_SQL = s_SQL + (s_I > 0 ? "," : "") + s_FIELD + "=" + Funcoes.QuotedStr(Funcoes.FDateBD(s_VAL)) + Funcoes.Chr(10);
                            }
                            else
                            {
                                s_SQL = s_SQL + (s_I > 0 ? "," : "") + s_FIELD + "=NULL" + Funcoes.Chr(10);
                            }
                        }

                        // DATETIME DDMMYYYY HH24:MI:SS
                        if (s_KEY == "T")
                        {
                            if (s_WHR_FIELD == "*")
                            {
                                s_WHR = s_WHR + (s_QTWHR != 0 ? "AND " : "") + s_FIELD + "=" + Funcoes.QuotedStr(Funcoes.FDateHourBD(s_VAL)) + Funcoes.Chr(10);
                                s_QTWHR++;
                            }

                            if (Funcoes.IsDate(s_VAL))
                            {
                                s_SQL = s_SQL + (s_I > 0 ? "," : "") + s_FIELD + "=" + Funcoes.QuotedStr(Funcoes.FDateHourBD(s_VAL)) + Funcoes.Chr(10);
                            }
                            else
                            {
                                s_SQL = s_SQL + (s_I > 0 ? "," : "") + s_FIELD + "=NULL" + Funcoes.Chr(10);
                            }
                        }

                        // DATETIME YYYYMMDD HH24:MI:SS
                        if (s_KEY == "H")
                        {
                            if (s_WHR_FIELD == "*")
                            {
                                s_WHR = s_WHR + (s_QTWHR != 0 ? "AND " : "") + s_FIELD + "=" + Funcoes.QuotedStr(Funcoes.FDateHourBD(s_VAL)) + Funcoes.Chr(10);
                                s_QTWHR++;
                            }

                            if (Funcoes.IsDate(s_VAL))
                            {
                                s_SQL = s_SQL + (s_I > 0 ? "," : "") + s_FIELD + "=" + Funcoes.QuotedStr(Funcoes.FDateHourBD(s_VAL)) + Funcoes.Chr(10);
                            }
                            else
                            {
                                s_SQL = s_SQL + (s_I > 0 ? "," : "") + s_FIELD + "=NULL" + Funcoes.Chr(10);
                            }
                        }
                    }

                    // With no "*" entries the UPDATE has no WHERE clause.
                    if (!Funcoes.Vazio(s_WHR))
                    {
                        s_SQL = s_SQL + " WHERE " + s_WHR;
                    }
                }
                // Only entries marked "*" are used, and each becomes an ANDed equality. If none is
                // marked, the statement has no WHERE clause and applies to every row of the table.
                if (s_ACTION == "DELETE")
                {
                    s_SQL = "DELETE FROM " + s_TABLE;

                    // WHERE
                    String s_WHR = "";
                    int s_QTWHR = 0;
                    for (int s_I = 0; s_I <= ilSQL.Count - 1; s_I++)
                    {
                        String s_KEY = Funcoes.BuscarCOL(ilSQL[s_I].ToString(), 0, "|");
                        String s_WHR_FIELD = Funcoes.BuscarCOL(ilSQL[s_I].ToString(), 1, "|");
                        String s_FIELD = Funcoes.BuscarCOL(ilSQL[s_I].ToString(), 2, "|");
                        String s_VAL = Funcoes.BuscarCOL(ilSQL[s_I].ToString(), 3, "|").Replace(Funcoes.Chr(39), Funcoes.Chr(32));

                        // STRING
                        if (s_KEY == "C" && s_WHR_FIELD == "*")
                        {
                            s_WHR = s_WHR + (s_QTWHR != 0 ? "AND " : "") + s_FIELD + "=" + Funcoes.QuotedStr(s_VAL) + Funcoes.Chr(10);
                            s_QTWHR++;
                        }

                        // STRING CEP
                        if (s_KEY == "P" && s_WHR_FIELD == "*")
                        {
                            s_WHR = s_WHR + (s_QTWHR != 0 ? "AND " : "") + s_FIELD + "=" + Funcoes.QuotedStr(s_VAL) + Funcoes.Chr(10);
                            s_QTWHR++;
                        }

                        //NUMBER
                        if (s_KEY == "N" && s_WHR_FIELD == "*")
                        {
                            s_WHR = s_WHR + (s_QTWHR != 0 ? "AND " : "") + s_FIELD + "=" + NumeroSQL(s_VAL) + Funcoes.Chr(10);
                            s_QTWHR++;
                        }

                        // DATE DDMMYYYY
                        if (s_KEY == "D" && s_WHR_FIELD == "*")
                        {
                            s_WHR = s_WHR + (s_QTWHR != 0 ? "AND " : "") + s_FIELD + "=" + Funcoes.QuotedStr(Funcoes.FDateBD(s_VAL)) + Funcoes.Chr(10);
                            s_QTWHR++;
                        }

                        // DATETIME DDMMYYYY HH24:MI:SS
                        if (s_KEY == "T" && s_WHR_FIELD == "*")
                        {
                            s_WHR = s_WHR + (s_QTWHR != 0 ? "AND " : "") + s_FIELD + "=" + Funcoes.QuotedStr(Funcoes.FDateHourBD(s_VAL)) + Funcoes.Chr(10);
                            s_QTWHR++;
                        }

                        // DATETIME YYYYMMDD HH24:MI:SS
                        if (s_KEY == "H" && s_WHR_FIELD == "*")
                        {
                            s_WHR = s_WHR + (s_QTWHR != 0 ? "AND " : "") + s_FIELD + "=" + Funcoes.QuotedStr(Funcoes.FDateHourBD(s_VAL)) + Funcoes.Chr(10);
                            s_QTWHR++;
                        }
                    }

                    if (!Funcoes.Vazio(s_WHR))
                    {
                        s_SQL = s_SQL + " WHERE " + s_WHR;
                    }
                }

                // return SQL
                _ret = s_SQL;
            }
            catch (System.Exception ex) { }
            return _ret;
        }

        /// <summary>
        /// Turns "1;2;;3" into "'1','2','3'", skipping empty pieces and doubling apostrophes inside
        /// each piece. A null input makes Split throw, and the exception's message is returned.
        /// </summary>
        public static string PreparaLista_EC(String sEC_ID)
        {
            string _ret = "";
            try
            {
                StringBuilder strb = new StringBuilder();
                string[] sLista = sEC_ID.Split(";");
                foreach (string item in sLista)
                {
                    if (!Funcoes.Vazio(item))
                    {
                        _ret = _ret + Funcoes.QuotedStr(item.Replace("'", "''")) + ",";
                    }
                }
                if (!Funcoes.Vazio(_ret))
                {
                    // Removes the comma left after the last quoted item.
                    _ret = _ret.Substring(0, _ret.Length - 1);
                }
                else
                {
                    // When every piece was empty, for example "" or ";;", the whole input is
                    // quoted instead. These give "''" and "';;'".
                    _ret = Funcoes.QuotedStr(sEC_ID.Replace("'", "''"));
                }
            }
            catch (Exception ex)
            {
                _ret = ex.Message;
            }
            return _ret;
        }

        /// <summary>
        /// Compares only the last extension, lowercased and without its dot. "a.PNG" passes,
        /// "a.png.exe" fails, and a name without an extension gives "" and fails. A null name makes
        /// ToLower throw and gives false.
        /// </summary>
        public static Boolean ValidaUpload(string filename)
        {
            bool bRet = false;
            try
            {
                string ext = Path.GetExtension(filename).ToLower();
                ext = ext.Replace(".", "");
                // The extension must match one of the items in "png*jpg*jpeg" exactly.
                if ("png*jpg*jpeg".Split('*').Contains(ext))
                {
                    bRet = true;
                }
            }
            catch (System.Exception ex) { }

            return bRet;
        }

        /// <summary>
        /// Drops any directory part and inserts "_" plus eight uppercase hex characters from
        /// GerarToken before the extension. Example: "pasta/img.png" becomes "img_XXXXXXXX.png"
        /// with a new token on each call.
        /// </summary>
        public static string GetUniqueName(string fileName)
        {
            fileName = Path.GetFileName(fileName);
            return Path.GetFileNameWithoutExtension(fileName)
                   + "_"
                   + GerarToken(8)
                   + Path.GetExtension(fileName);
        }

        /// <summary>
        /// A narrower cleanup than RemoverMascara: only spaces, dots, slashes, hyphens and brackets
        /// are removed. FDMY(string) relies on exactly this set, so it can read digits in fixed
        /// positions. A null input returns null.
        /// </summary>
        public static string RemoveMascara(string texto = "")
        {
            try
            {
                texto = texto.Replace(" ", "");
                texto = texto.Replace(".", "");
                texto = texto.Replace("/", "");
                texto = texto.Replace("-", "");
                texto = texto.Replace("(", "");
                texto = texto.Replace(")", "");
            }
            catch (System.Exception ex) { }
            return texto;
        }

        /// <summary>
        /// Replaces each character of the first list with the character at the same position in the
        /// second. Both lists must stay aligned one to one when editing. The trailing symbols in
        /// the first list map to spaces.
        /// </summary>
        public static string RemoveAcento(string texto = "")
        {
            try
            {
                // Foi retirado o & e o ; - para nao interferir na TAG do XML
                string comAcentos = "ŠŒŽšœžŸ¥µÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖØÙÚÛÜÝßàáâãäåæçèéêëìíîïðñòóôõöøùúûüýÿ'`°ªº¨·¹³²";
                string semAcentos = "SOZsozYYuAAAAAAACEEEEIIIIDNOOOOOOUUUUYsaaaaaaaceeeeiiiionoooooouuuuyy          ";
                // texto is reassigned on each pass, so if an exception occurs, the catch returns
                // the text as replaced up to that point.
                for (int i = 0; i < comAcentos.Length; i++)
                {
                    texto = texto.Replace(comAcentos[i].ToString(), semAcentos[i].ToString());
                }
                return texto;
            }
            catch (System.Exception ex) { return texto; }
        }

        /// <summary>
        /// Splits letters from their accents with Unicode FormD and drops the NonSpacingMark
        /// characters, so "ação" becomes "acao". Letters with no decomposition, such as "ø" or "ß",
        /// are kept as they are, and the text is not recomposed afterwards.
        /// </summary>
        public static string RemoverAcentuacao(string texto = "")
        {
            string _ret = texto;
            try
            {
                string stFormD = texto.Normalize(NormalizationForm.FormD);
                StringBuilder sb = new StringBuilder();

                for (int ich = 0; ich < stFormD.Length; ich++)
                {
                    UnicodeCategory uc = CharUnicodeInfo.GetUnicodeCategory(stFormD[ich]);
                    if (uc != UnicodeCategory.NonSpacingMark)
                    {
                        sb.Append(stFormD[ich]);
                    }
                }

                _ret = (sb.ToString());
            }
            catch (System.Exception ex) { }
            return _ret;
        }

        /// <summary>
        /// Pads the text with repl and cuts it to tam characters. Example: ("ab", 5, " ") gives
        /// "ab   ". If tam is less than zero, the Substring call throws and the input is returned
        /// unchanged.
        /// </summary>
        public static string CompletaStr(string texto, int tam, string repl)
        {
            string _ret = texto;
            try
            {
                // Appends repl tam times. With a non-empty repl this always yields at least tam
                // characters, and longer text is cut, so ("abcdef", 3, " ") gives "abc". With an
                // empty repl and shorter text, Substring throws and the input comes back.
                for (int x = 0; x <= tam - 1; x++)
                {
                    texto = texto + repl;
                }


                _ret = texto.Substring(0, tam);
            }
            catch (System.Exception ex) { }

            return _ret;
        }

        /// <summary>
        /// Disables or hides a button whose "S" flag is off for its menu entry of the form,
        /// compared without case; a flag "S" keeps what the page set. In layouts, it looks only at
        /// direct child Buttons whose AutomationId matches. On pages, it matches by name.
        /// </summary>
        public static void DisableButtons(object _obj, string _form)
        {
            try
            {
                // Each App.APPM entry for this form is applied in turn. Because the catch is
                // outside the loop, an entry that throws, for example one with a null appm_form,
                // stops the entries after it.
                foreach (AppMenu item in App.APPM)
                {
                    if (item.appm_form.ToUpper() == _form.ToUpper())
                    {
                        if (_obj is ContentPage)
                        {
                            var control = (_obj as ContentPage).FindByName<Button>(item.appm_obj);
                            if (control != null)
                            {
                                // The AND means the flags can only switch a button off, never back
                                // on. A null flag goes through Get_Str as "" and counts as off.
                                control.IsEnabled = control.IsEnabled && Funcoes.Get_Str(item.appm_ativo) == "S";
                                control.IsVisible = control.IsVisible && Funcoes.Get_Str(item.appm_visivel) == "S";
                            }
                        }

                        // Layouts are matched by AutomationId on their direct Button children
                        // only. Buttons nested deeper inside child layouts are not reached.
                        if (_obj is StackLayout)
                        {
                            foreach (var item2 in (_obj as StackLayout).Children)
                            {
                                if (item2 is Button)
                                {
                                    if ((item2 as Button).AutomationId == Funcoes.Get_Str(item.appm_obj))
                                    {
                                        (item2 as Button).IsEnabled = (item2 as Button).IsEnabled && Funcoes.Get_Str(item.appm_ativo) == "S";
                                        (item2 as Button).IsVisible = (item2 as Button).IsVisible && Funcoes.Get_Str(item.appm_visivel) == "S";
                                    }
                                }
                            }
                        }

                        if (_obj is VerticalStackLayout)
                        {
                            foreach (var item2 in (_obj as VerticalStackLayout).Children)
                            {
                                if (item2 is Button)
                                {
                                    if ((item2 as Button).AutomationId == Funcoes.Get_Str(item.appm_obj))
                                    {
                                        (item2 as Button).IsEnabled = (item2 as Button).IsEnabled && Funcoes.Get_Str(item.appm_ativo) == "S";
                                        (item2 as Button).IsVisible = (item2 as Button).IsVisible && Funcoes.Get_Str(item.appm_visivel) == "S";
                                    }
                                }
                            }
                        }

                        if (_obj is Grid)
                        {
                            foreach (var item2 in (_obj as Grid).Children)
                            {
                                if (item2 is Button)
                                {
                                    if ((item2 as Button).AutomationId == Funcoes.Get_Str(item.appm_obj))
                                    {
                                        (item2 as Button).IsEnabled = (item2 as Button).IsEnabled && Funcoes.Get_Str(item.appm_ativo) == "S";
                                        (item2 as Button).IsVisible = (item2 as Button).IsVisible && Funcoes.Get_Str(item.appm_visivel) == "S";
                                    }
                                }
                            }
                        }


                    }
                }


            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Asks for a fix at medium accuracy, waiting at most ten seconds. The result holds at most
        /// one entry, keyed by latitude with longitude as the value. No location, a timeout, denied
        /// permission or any other exception gives an empty table.
        /// </summary>
        public static async Task<Hashtable> ObterPosicaoGPS()
        {
            Hashtable _ret = new Hashtable();
            try
            {
                var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
                var location = await Geolocation.GetLocationAsync(request);

                if (location != null)
                {
                    // The latitude is a key in a Hashtable, so callers read it from the entry's
                    // Key, as GravarLog does.
                    _ret.Add(location.Latitude, location.Longitude);
                }

            }
            catch (Exception ex) { }

            return _ret;
        }


        /// <summary>
        /// Posts the client as JSON to App.UrlBase + "/api/clientegps" with a bearer token and
        /// tenant and user headers taken from App.USR. A non-success status returns a default
        /// StatusService. An exception, including a missing App.USR, returns status "erro" with a
        /// maintenance notice and the exception text.
        /// </summary>
        public static async Task<StatusService> Enviar_PosicaoGPS(Cliente cli)
        {
            StatusService _ret = new StatusService();
            try
            {
                HttpClient client = new HttpClient();
                // The base address ends with "/" and "clientegps" has no leading slash, so the
                // relative path is appended under /api/ rather than replacing it.
                client.BaseAddress = new Uri(App.UrlBase + "/api/");
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", string.Format("Bearer {0}", App.USR.accessToken));
                client.DefaultRequestHeaders.Add("TenantId", App.USR.usr_tenant_id);
                client.DefaultRequestHeaders.Add("UsuarioId", App.USR.usr_id);

                var content = new StringContent(JsonConvert.SerializeObject(cli), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync("clientegps", content);

                // The body is deserialized only on success, and other statuses keep the default
                // object created above.
                if (response.IsSuccessStatusCode)
                {
                    _ret = JsonConvert.DeserializeObject<StatusService>(await response.Content.ReadAsStringAsync());
                }

            }
            catch (Exception ex)
            {
                _ret = new StatusService()
                {
                    status = "erro",
                    message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***" + "\n" + ex.Message
                };
            }

            return _ret;
        }

        /// <summary>
        /// Awaits ObterPosicaoGPS, so writing the log can wait up to ten seconds for a fix. It then
        /// inserts one AppLog row with the user, the current date and time as text, the type, the
        /// message and the coordinates. Every exception is swallowed.
        /// </summary>
        public static async Task GravarLog(string _tipo, string _msg)
        {
            try
            {
                Hashtable hash = await ObterPosicaoGPS();
                double vLatitude = 0;
                double vLongitude = 0;
                // The table holds at most one entry. When it is empty, both coordinates stay 0.
                foreach (DictionaryEntry item in hash)
                {
                    // Key and Value are boxed doubles. Get_Number formats and parses them with the
                    // same current culture, so the numbers come back unchanged.
                    vLatitude = Funcoes.Get_Number(item.Key);
                    vLongitude = Funcoes.Get_Number(item.Value);
                }

                // Date and time are stored as separate texts in dd/MM/yyyy and HH:mm:ss, each read
                // from its own DateTime.Now call.
                var Log = new AppLog()
                {
                    appl_usr_id = Funcoes.Get_Int(App.USR.usr_id),
                    appl_data = DateTime.Now.ToString("dd/MM/yyyy"),
                    appl_hora = DateTime.Now.ToString("HH:mm:ss"),
                    appl_tipo = _tipo,
                    appl_msg = _msg,
                    appl_lat = vLatitude,
                    appl_lng = vLongitude
                };

                // The row is passed by reference to DB.Insert, so anything that call writes back
                // into Log is visible in this local afterwards.
                DB.Insert<AppLog>(ref Log);
            }
            catch (Exception ex) { }
        }





    }
}
