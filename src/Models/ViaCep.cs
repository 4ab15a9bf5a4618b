namespace ZenroRix.Models
{
    /// <summary>
    /// Answer of the ViaCEP postal-code service (viacep.com.br/ws/{cep}/json/). Only the fields
    /// the client form reads; an unknown code comes back without cep.
    /// </summary>
    public class ViaCep
    {
        public string cep { get; set; }
        public string logradouro { get; set; }
        public string bairro { get; set; }
        public string localidade { get; set; }
        public string uf { get; set; }
    }
}
