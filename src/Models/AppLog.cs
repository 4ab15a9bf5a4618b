/*
 * Defines one application log row for local SQLite storage: user, date and time as strings, a
 * type, a message and coordinates. appl_id is the primary key without AutoIncrement, so whoever
 * inserts a row must assign a unique id first.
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
    public class AppLog
    {
        //Chave primária tabela
        [PrimaryKey]
        public int appl_id { get; set; }

        //Atributos ------------------------------------------------------
        public int appl_usr_id { get; set; } = 0;
        public string appl_data { get; set; }
        public string appl_hora { get; set; }
        public string appl_tipo { get; set; }
        public string appl_msg { get; set; }
        public double appl_lat { get; set; } = 0;
        public double appl_lng { get; set; } = 0;



    }

}
