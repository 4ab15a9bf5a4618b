/*
 * Defines one menu entry for local SQLite storage, keyed by appm_id, which has no AutoIncrement
 * and must be set by the inserter. Order, active and visible values are strings, so appm_order
 * sorts as text, e.g. "10" before "9".
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using ZenroRix.Aplicacao;
using ZenroRix.Services;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using SQLite;
using System.Text.Json;


namespace ZenroRix.Models
{
    public class AppMenu
    {
        //Chave primária tabela
        [PrimaryKey]
        public int appm_id { get; set; }

        //Atributos ------------------------------------------------------
        public int appm_tipo { get; set; } = 0;
        public string appm_descr { get; set; }
        public string appm_coment { get; set; }
        public string appm_form { get; set; }
        public string appm_obj { get; set; }
        public string appm_order { get; set; }
        public string appm_ativo { get; set; }
        public string appm_visivel { get; set; }



    }

}
