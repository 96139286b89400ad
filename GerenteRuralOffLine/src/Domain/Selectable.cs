using System.Collections.Generic;
using System.Linq;

namespace Domain.selectable
{
    public class SelectableItem
    {
        public int Id { get; set; }

        public object Item { get; set; }

        public bool Selecionado { get; set; }

        public override string ToString()
        {
            return Item.ToString();
        }
    }

    public class ExtendedSelectableList : List<SelectableItem>
    {
    }

    public class ExtendedSelectableListFactory
    {
        public ExtendedSelectableList Create<T>(IEnumerable<T> itens, IEnumerable<int> idsSelecionados)
        {
            var lista = new ExtendedSelectableList();
            foreach (var item in itens)
            {
                var id = (int)typeof(T).GetProperty("Id").GetValue(item);
                lista.Add(new SelectableItem { Id = id, Item = item, Selecionado = idsSelecionados?.Contains(id) == true });
            }
            return lista;
        }
    }
}
