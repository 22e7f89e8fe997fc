namespace AllaVo.pt.jalridor.ws {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ECNServiceSoap", Namespace="http://ws.ecn-servidor.example/")]
    public class ECNService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public ECNService() {
            // The service lives on the same host that ImportaECN downloads the table files from.
            this.Url = "http://ws.ecn-servidor.example/ECNService.asmx";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.ecn-servidor.example/verinternet", RequestNamespace="http://ws.ecn-servidor.example/", ResponseNamespace="http://ws.ecn-servidor.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int verinternet() {
            object[] results = this.Invoke("verinternet", new object[0]);
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.ecn-servidor.example/TabelasPDACheckObras", RequestNamespace="http://ws.ecn-servidor.example/", ResponseNamespace="http://ws.ecn-servidor.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.DateTime TabelasPDACheckObras(int aplicacao, string codigoECNVendedor, string fornecedorCodigoECN) {
            object[] results = this.Invoke("TabelasPDACheckObras", new object[] {
                        aplicacao,
                        codigoECNVendedor,
                        fornecedorCodigoECN});
            return ((System.DateTime)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.ecn-servidor.example/TabelasPDAObras", RequestNamespace="http://ws.ecn-servidor.example/", ResponseNamespace="http://ws.ecn-servidor.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string TabelasPDAObras(int aplicacao, string codigoECNVendedor, string fornecedorCodigoECN) {
            object[] results = this.Invoke("TabelasPDAObras", new object[] {
                        aplicacao,
                        codigoECNVendedor,
                        fornecedorCodigoECN});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.ecn-servidor.example/ETabelasPDA", RequestNamespace="http://ws.ecn-servidor.example/", ResponseNamespace="http://ws.ecn-servidor.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ETabelasPDA(int aplicacao, string ficheiro) {
            this.Invoke("ETabelasPDA", new object[] {
                        aplicacao,
                        ficheiro});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.ecn-servidor.example/MovimentoObras", RequestNamespace="http://ws.ecn-servidor.example/", ResponseNamespace="http://ws.ecn-servidor.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int MovimentoObras(int aplicacao, string ficheiro, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] conteudo, string codigoECNVendedor, string fornecedorCodigoECN, string vendedor) {
            object[] results = this.Invoke("MovimentoObras", new object[] {
                        aplicacao,
                        ficheiro,
                        conteudo,
                        codigoECNVendedor,
                        fornecedorCodigoECN,
                        vendedor});
            return ((int)(results[0]));
        }
    }
}
