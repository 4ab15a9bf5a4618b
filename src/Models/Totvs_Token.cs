/*
 * Carries a token response under the standard OAuth 2.0 field names, so a JSON body with those
 * keys maps onto it property by property.
 */
using Microsoft.Maui;
using ZenroRix.Aplicacao;
using ZenroRix.Services;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;


namespace ZenroRix.Models
{
    internal class Totvs_Token
    {
        public string? access_token { get; set; }
        public string? refresh_token { get; set; }
        public string? scope { get; set; }
        public string? token_type { get; set; }
        public int expires_in { get; set; }
    }

}
