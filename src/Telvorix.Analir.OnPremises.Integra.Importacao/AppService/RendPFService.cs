/*
 * Writes totals from a ReceitaXmlModel into attributes of an already-loaded declaration XML tree,
 * editing docLocal in place. AtualizaTotalizador is the only public entry point. It first sets
 * totalAlugueis, totalExterior and totalOutros on the first rendPFTitular element. It then sets
 * the same three attributes on each dependent's rendimentos element, and finally on the first
 * rendPFDependente element. Each step looks up its node afresh, skips when the model value is
 * null, and catches its own TreatException, so a failed step does not stop the steps after it.
 */
using System.Linq;
using System.Xml.Linq;
using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.Enums;
using Telvorix.Analir.OnPremises.Integra.Importacao.Utils;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.AppService;

public class RendPFService : Singleton<RendPFService>
{

    /// <summary>
    /// Returns nothing. Every change is made on the XElement the caller passed in, so the caller
    /// sees the updated values through its own reference.
    /// </summary>
    public void AtualizaTotalizador(ReceitaXmlModel modelCalculo, XElement docLocal)
    {
        // Only TreatException is caught and logged here; an exception of any other type from any
        // step propagates to the caller.
        try
        {
            AtualizarTotalizadorAluguelTitular(docLocal, modelCalculo);
            AtualizarTotalizadorExteriorTitular(docLocal, modelCalculo);
            AtualizarTotalizadorOutrosTitular(docLocal, modelCalculo);

            // Per-dependent updates: each dependent item in the model is matched to its XML
            // element by cpf.
            AtualizarTotalizadorAluguelDependenteItem(docLocal, modelCalculo);
            AtualizarTotalizadorExteriorDependenteItem(docLocal, modelCalculo);
            AtualizarTotalizadorOutrosDependenteItem(docLocal, modelCalculo);

            // Section-level dependent totals, written on the rendPFDependente element itself after
            // the per-item attributes.
            AtualizarTotalizadorAluguelDependente(docLocal, modelCalculo);
            AtualizarTotalizadorExteriorDependente(docLocal, modelCalculo);
            AtualizarTotalizadorOutrosDependente(docLocal, modelCalculo);
        }
        catch (TreatException e)
        {
            Log.Create(EnumTipoLog.Info, "Calculo RendPFTitular AtualizaTotalizador()");
            e.LogException(modelCalculo.RendaPFTitularXml);
        }
    }

    private void AtualizarTotalizadorAluguelTitular(XElement docLocal, ReceitaXmlModel model)
    {
        try
        {
            // Takes the first element named rendPFTitular at any depth, matching on LocalName so a
            // namespace on the element does not prevent the match; the attribute is looked up with
            // no namespace. If either is missing, node is null and nothing is written, because
            // SetValue only changes an existing attribute and never creates one.
            var node = docLocal
                .Descendants()
                .FirstOrDefault(x => x.Name.LocalName == "rendPFTitular")
                ?.Attributes("totalAlugueis")
                .FirstOrDefault();

            // The null-conditional chain yields null when the titular section or its TotalAluguel
            // is null, and the existing attribute is then left unchanged. Otherwise the value
            // passes through ToString and TreatDecimalValue before being written.
            var valor = model.RendaPFTitularXml?.TotalAluguel?.ToString().TreatDecimalValue();
            if (valor != null) node?.SetValue(valor);
        }
        catch (TreatException t)
        {
            Log.Create(EnumTipoLog.Info, "Tag de AtualizarTotalizadorAluguelTitular");
            t.LogException(model.RendaPFTitularXml);
        }
    }

    private void AtualizarTotalizadorExteriorTitular(XElement docLocal, ReceitaXmlModel model)
    {
        try
        {
            // Same lookup as the rental total, but for the totalExterior attribute of the first
            // rendPFTitular element.
            var node = docLocal
                .Descendants()
                .FirstOrDefault(x => x.Name.LocalName == "rendPFTitular")
                ?.Attributes("totalExterior")
                .FirstOrDefault();

            var valor = model.RendaPFTitularXml?.TotalExterior?.ToString().TreatDecimalValue();
            if (valor != null) node?.SetValue(valor);
        }
        catch (TreatException t)
        {
            Log.Create(EnumTipoLog.Info, "Tag de AtualizarTotalizadorExteriorTitular");
            t.LogException(model.RendaPFTitularXml);
        }
    }

    private void AtualizarTotalizadorOutrosTitular(XElement docLocal, ReceitaXmlModel model)
    {
        try
        {

            // Here the value is computed before the document search, so a null total returns
            // without scanning the tree.
            var valor = model.RendaPFTitularXml?.TotalOutros?.ToString().TreatDecimalValue();
            if (valor == null) return;

            docLocal
                .Descendants()
                .FirstOrDefault(x => x.Name.LocalName == "rendPFTitular")
                ?.Attributes("totalOutros")
                .FirstOrDefault()
                ?.SetValue(valor);
        }
        catch (TreatException t)
        {
            Log.Create(EnumTipoLog.Info,
                "Tag de AtualizarTotalizadorOutrosTitular");
            t.LogException(model.RendaPFTitularXml);
        }
    }

    private void AtualizarTotalizadorAluguelDependente(XElement docLocal, ReceitaXmlModel model)
    {
        try
        {
            // Searches the first rendPFDependente element in the same way that the titular methods
            // search rendPFTitular.
            var node = docLocal
                .Descendants()
                .FirstOrDefault(x => x.Name.LocalName == "rendPFDependente")
                ?.Attributes("totalAlugueis")
                .FirstOrDefault();

            var valor = model?.RendaPFDependenteXml?.TotalAluguel?.ToString().TreatDecimalValue();
            if (valor != null) node?.SetValue(valor);
        }
        catch (TreatException t)
        {
            Log.Create(EnumTipoLog.Info,
                "Tag de AtualizarTotalizadorAluguelDependente");
            t.LogException(model.RendaPFTitularXml);
        }
    }

    private void AtualizarTotalizadorAluguelDependenteItem(XElement docLocal, ReceitaXmlModel model)
    {
        try
        {
            // Both the dependent section and its item list must be non-null; if either is null,
            // the method ends without touching the document.
            var rendaPFDependenteXmlModel = model.RendaPFDependenteXml;
            if (rendaPFDependenteXmlModel == null) return;

            var rendaPFDependenteItemXml = rendaPFDependenteXmlModel.RendaPFDependenteItemXml;
            if (rendaPFDependenteItemXml == null) return;

            rendaPFDependenteItemXml.ForEach(data =>
            {
                // Items with null Rendimentos are skipped. For the other items, only the first
                // Rendimentos entry supplies the value.
                if (data.Rendimentos == null) return;
                
                // Path: the first rendPFDependente element, then its first child whose cpf
                // attribute equals data.Cpf, then that child's first rendimentos child. For
                // example, an item whose Cpf equals a child's cpf attribute updates that child's
                // rendimentos element. A missing link anywhere ends the chain without writing.
                // SetAttributeValue creates totalAlugueis if it is absent and removes it when the
                // value is null. The value is written raw, without TreatDecimalValue, unlike the
                // section totals.
                docLocal
                    .Descendants().FirstOrDefault(x => x.Name.LocalName == "rendPFDependente")
                    ?.Elements().FirstOrDefault(x => x.Attribute("cpf")?.Value == data.Cpf)
                    ?.Elements().FirstOrDefault(x => x.Name.LocalName == "rendimentos")
                    ?.SetAttributeValue("totalAlugueis", data?.Rendimentos[0]?.TotalAluguel);
                
            });
            
        }
        catch (TreatException t)
        {
            Log.Create(EnumTipoLog.Info,
                "Tag de AtualizarTotalizadorAluguelDependenteItem");
            t.LogException(model.RendaPFTitularXml);
        }
    }

    private void AtualizarTotalizadorExteriorDependente(XElement docLocal, ReceitaXmlModel model)
    {
        try
        {
            // Lookup of the totalExterior attribute on the first rendPFDependente element; nothing
            // is written if that attribute does not already exist.
            var node = docLocal
                .Descendants()
                .FirstOrDefault(x => x.Name.LocalName == "rendPFDependente")
                ?.Attributes("totalExterior")
                .FirstOrDefault();

            var valor = model.RendaPFDependenteXml?.TotalExterior?.ToString().TreatDecimalValue();
            if (valor != null) node?.SetValue(valor);
        }
        catch (TreatException t)
        {
            Log.Create(EnumTipoLog.Info,
                "Tag de AtualizarTotalizadorExteriorDependente");
            t.LogException(model.RendaPFTitularXml);
        }
    }

    private void AtualizarTotalizadorExteriorDependenteItem(XElement docLocal, ReceitaXmlModel model)
    {
        try
        {
            // Same null guards as the rental item update: a missing section or item list exits
            // early.
            var rendaPFDependenteXmlModel = model.RendaPFDependenteXml;
            if (rendaPFDependenteXmlModel == null) return;

            var rendaPFDependenteItemXml = rendaPFDependenteXmlModel.RendaPFDependenteItemXml;
            if (rendaPFDependenteItemXml == null) return;

            rendaPFDependenteItemXml.ForEach(data =>
            {
                if (data.Rendimentos == null) return;

                // Same cpf-matched path as the rental item update, writing totalExterior from the
                // first Rendimentos entry.
                docLocal
                    .Descendants().FirstOrDefault(x => x.Name.LocalName == "rendPFDependente")
                    ?.Elements().FirstOrDefault(x => x.Attribute("cpf")?.Value == data.Cpf)
                    ?.Elements().FirstOrDefault(x => x.Name.LocalName == "rendimentos")
                    ?.SetAttributeValue("totalExterior", data?.Rendimentos[0]?.TotalExterior);
            });
            
        }
        catch (TreatException t)
        {
            Log.Create(EnumTipoLog.Info,
                "Tag de AtualizarTotalizadorExteriorDependenteItem");
            t.LogException(model.RendaPFTitularXml);
        }
    }

    private void AtualizarTotalizadorOutrosDependente(XElement docLocal, ReceitaXmlModel model)
    {
        try
        {
            var node = docLocal
                .Descendants()
                .FirstOrDefault(x => x.Name.LocalName == "rendPFDependente")
                ?.Attributes("totalOutros")
                .FirstOrDefault();

            // A null dependent section or a null TotalOutros leaves the existing totalOutros
            // attribute as it was.
            var valor = model.RendaPFDependenteXml?.TotalOutros?.ToString().TreatDecimalValue();
            if (valor != null) node?.SetValue(valor);
        }
        catch (TreatException t)
        {
            Log.Create(EnumTipoLog.Info,
                "Tag de AtualizarTotalizadorOutrosDependente");
            t.LogException(model.RendaPFTitularXml);
        }
    }

    private void AtualizarTotalizadorOutrosDependenteItem(XElement docLocal, ReceitaXmlModel model)
    {
        try
        {
            // Same null guards as the other item updates.
            var rendaPFDependenteXmlModel = model.RendaPFDependenteXml;
            if (rendaPFDependenteXmlModel == null) return;

            var rendaPFDependenteItemXml = rendaPFDependenteXmlModel.RendaPFDependenteItemXml;
            if (rendaPFDependenteItemXml == null) return;

            rendaPFDependenteItemXml.ForEach(data =>
            {
                if (data.Rendimentos == null) return;

                // Same cpf-matched path, writing totalOutros from the first Rendimentos entry. A
                // null TotalOutros there removes the attribute rather than leaving it as it was.
                docLocal
                    .Descendants().FirstOrDefault(x => x.Name.LocalName == "rendPFDependente")
                    ?.Elements().FirstOrDefault(x => x.Attribute("cpf")?.Value == data.Cpf)
                    ?.Elements().FirstOrDefault(x => x.Name.LocalName == "rendimentos")
                    ?.SetAttributeValue("totalOutros", data?.Rendimentos[0].TotalOutros);

            });
            
        }
        catch (TreatException t)
        {
            Log.Create(EnumTipoLog.Info,
                "Tag de AtualizarTotalizadorOutrosDependenteItem");
            t.LogException(model.RendaPFTitularXml);
        }
    }
}
