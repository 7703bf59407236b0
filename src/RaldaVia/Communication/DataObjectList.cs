namespace RaldaVia.Communication
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Список.
    /// </summary>
    public class DataObjectList : IEnumerable<DataObject>, ICollection
    {
        /// <summary>
        /// Список.
        /// </summary>
        private List<DataObject> list;

        /// <summary>
        /// Инициализирует экземпляр списка.
        /// </summary>
        /// <param name="name">Имя списка.</param>
        public DataObjectList(string name)
        {
            // Items keep insertion order, which is the order WriteXml writes them in.
            this.list = new List<DataObject>();
            // Set once. DataObject.WriteXml does not write it and uses the owning field key as the
            // list element's name.
            this.Name = name;
        }

        /// <summary>
        /// Получить или установить имя объекта.
        /// </summary>
        public string Name 
        { 
            get; 
            private set; 
        }

        /// <summary>
        /// Включить элемент в список.
        /// </summary>
        /// <param name="name">Имя элемента.</param>
        /// <returns>Объект данных.</returns>
        public DataObject Add(string name)
        {
            // Empty names are rejected. Repeated names are allowed, since items are kept by
            // position, not by name.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            // The new empty item is returned so the caller can fill it in place.
            var item = DataObject.GetNewInstance(name);

            this.list.Add(item);

            return item;
        }

        /// <summary>
        /// Включить элемент в список, используя десериализацию xml объекта.
        /// </summary>
        /// <param name="xml">XML объект.</param>
        /// <returns>Объект данных.</returns>
        public DataObject AddFromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                throw new ArgumentNullException("xml");
            }

            // Parse and validation errors propagate before anything is added, so a failed call
            // leaves the list unchanged.
            var item = DataObject.Deserialize(xml);

            this.list.Add(item);

            return item;
        }

        /// <summary>
        /// Получить элемент списка.
        /// </summary>
        /// <param name="index">Индекс элемента в списке.</param>
        /// <returns>Объект данных элемента списка.</returns>
        public DataObject this[int index]
        {
            get
            {
                // An index outside 0..Count-1 throws ArgumentOutOfRangeException.
                return this.list[index];
            }
        }

        /// <summary>
        /// Удалить элемент из списка.
        /// </summary>
        /// <param name="index">Индекс удаляемого элемента.</param>
        public void RemoveAt(int index)
        {
            this.list.RemoveAt(index);
        }

        /// <summary>
        /// Возвращает перечислитель, осуществляющий перебор элементов списка.
        /// </summary>
        /// <returns>Перечислитель.</returns>
        public IEnumerator<DataObject> GetEnumerator()
        {
            // Adding or removing items during enumeration makes the enumerator throw
            // InvalidOperationException.
            return this.list.GetEnumerator();
        }

        /// <summary>
        /// Возвращает перечислитель, осуществляющий перебор элементов списка.
        /// </summary>
        /// <returns>Перечислитель.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.list.GetEnumerator();
        }

        /// <summary>
        /// Копирует все элементы, содержащиеся в списке, в совместимый одномерный массив, начиная с указанной позиции элемента массива назначения.
        /// </summary>
        /// <param name="array">Одномерный массив, в который копируются элементы из исходной коллекции. Массив должен иметь нумерацию, начиная с нуля.</param>
        /// <param name="index">Нулевой индекс в массиве dest, начиная с которого скопированы данные.</param>
        public void CopyTo(System.Array array, int index)
        {
            ((ICollection)this.list).CopyTo(array, index);
        }

        /// <summary>
        /// Получить количество элементов в списке.
        /// </summary>
        public int Count
        {
            get { return this.list.Count; }
        }

        /// <summary>
        /// Получить информацию о том, синхронизирован ли доступ к списку (является потокобезопасной).
        /// </summary>
        public bool IsSynchronized 
        {
            // List<T> reports false here.
            get { return ((ICollection)list).IsSynchronized; }
        }

        /// <summary>
        /// Получает объект, который может использоваться для синхронизации доступа к списку.
        /// </summary>
        public object SyncRoot 
        {
            get { return ((ICollection)list).SyncRoot; }
        }
    }
}
