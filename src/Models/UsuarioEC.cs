/*
 * Maps one user-company-client link row for the SQLite library, with a local auto-increment _id
 * kept apart from the user and company ids it stores.
 */
using System.ComponentModel.DataAnnotations;
using SQLite; // Não usar EFGet

namespace ZenroRix.Models
{
    // Usuario x Empresa x Cliente
    public class UsuarioEC
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }

        public int usec_usr_id {get; set; }
        public int usec_emp_id {get; set; }
        public string usec_ec{get; set;}
        public int usec_ec_tipo {get; set;}

        public string usec_ativo { get; set; }
    }
}
