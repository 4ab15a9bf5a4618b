/*
 * Defines two record types stored through the SQLite library: a carrier (Transp) and a work shift
 * (Turno). Each row has its own auto-increment _id as the local primary key, kept apart from the
 * tra_id or tur_id it also stores.
 */
using System.ComponentModel.DataAnnotations;
using System.Net.NetworkInformation;
using SQLite; // Não usar EFGet

namespace ZenroRix.Models
{
    // Classe para armazenar dados de Transportador
    public class Transp
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }

        public int tra_emp_id { get; set; }
        public int tra_id { get; set; }
        public string tra_id_org { get; set; }
        public string tra_descr { get; set; }
        public string tra_default { get; set; }

        public int tra_usr_id { get; set; }
        public string tra_dta_cad { get; set; }
    }
    // Turnos
    public class Turno
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }

        public int tur_id { get; set; }
        public string tur_descr { get; set; }
        /// <summary>
        /// The shift start, end and break bounds are stored as doubles, the same type Usuario uses
        /// for usr_tur_hora_ini and usr_tur_hora_fim.
        /// </summary>
        public double tur_hora_ini { get; set; }
        public double tur_hora_fim { get; set; }
        public double tur_int_ini { get; set; }
        public double tur_int_fim { get; set; }

        public int tur_usr_id { get; set; }
        public string tur_dta_cad { get; set; }
    }

}
