/*
 * SQLite row for a company keyed by a caller-supplied emp_id (no AutoIncrement). It holds tenant
 * id, name, CNPJ, image, and SMTP server, port, timeout, auth, SSL, user and password as plain
 * properties.
 */
namespace ZenroRix.Models
{
    public class Empresa
    {
        [SQLite.PrimaryKey]
        public int emp_id { get; set; }
        public string emp_tenant_id { get; set; }
        public string emp_nome { get; set; }
        public string emp_cnpj { get; set; }
        public string emp_imagem { get; set; }

        public string emp_smtp_server { get; set; }
        public int emp_smtp_port { get; set; }
        public int emp_smtp_timeout { get; set; }
        public string emp_smtp_auth { get; set; }
        public string emp_smtp_ssl { get; set; }
        public string emp_smtp_user { get; set; }

        public string emp_smtp_pass { get; set; }
    }
}
