using System;
using Domain.selectable;

namespace GerenteRuralOffLine.Interfaces
{
    public interface ILoginView
    {
        void showWaitCursor();

        void showDefaultCursor();

        void showMessage(Exception e);

        bool Confirma(string mensagem);

        void Fecha(bool ok);

        SelectableItem SelecionaItem(string titulo, ExtendedSelectableList itens);
    }
}
