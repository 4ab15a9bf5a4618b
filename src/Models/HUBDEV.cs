using System.Collections.Generic;

namespace ZenroRix.Models
{
    /// <summary>
    /// Answer of the company-registry (CNPJ) look-up that the client form makes through the
    /// server's api/cnpj. Only the fields the form reads.
    /// </summary>
    public class HUBDEV_Ret
    {
        public bool status { get; set; }
        public Result result { get; set; }

        public class Result
        {
            public string nome { get; set; }
            public string fantasia { get; set; }
            public string cep { get; set; }
            public string logradouro { get; set; }
            public string numero { get; set; }
            public string complemento { get; set; }
            public string bairro { get; set; }
            public string municipio { get; set; }
            public string uf { get; set; }
            public string email { get; set; }
            public string telefone { get; set; }
            public InscricoesEstaduais inscricoes_estaduais { get; set; }
            public string situacao { get; set; }
            public string dt_situacao_cadastral { get; set; }
            public string abertura { get; set; }
            public string natureza_juridica { get; set; }
            public string capital_social { get; set; }
            public string porte { get; set; }
            public HUBDEV_atividade atividade_principal { get; set; }
            public List<string> quadro_socios { get; set; }
            public List<HUBDEV_atividade> atividade_secundarias { get; set; }
        }

        public class InscricoesEstaduais
        {
            public string ie_uf_origem { get; set; }
        }
    }

    /// <summary>
    /// One economic activity (CNAE) of the CNPJ look-up: code and description.
    /// </summary>
    public class HUBDEV_atividade
    {
        public string code { get; set; }
        public string text { get; set; }
    }
}
