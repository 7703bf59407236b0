namespace RaldaVia.Communication
{
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    /// <summary>
    /// Объект данных.
    /// </summary>
    public sealed class DataObject : IXmlSerializable, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, object>>
    {
        /// <summary>
        /// Схема XML.
        /// </summary>
        private const string XSD = @"<?xml version='1.0' encoding='utf-8'?>
<xs:schema attributeFormDefault='unqualified' elementFormDefault='qualified' xmlns:xs='http://www.w3.org/2001/XMLSchema'>
  <xs:element name='data'>
    <xs:complexType>
      <xs:sequence>
        <xs:choice minOccurs='0' maxOccurs='unbounded'>
          <xs:element ref='data' minOccurs='0' maxOccurs='unbounded' />
          <xs:element maxOccurs='unbounded' name='attr'>
            <xs:complexType>
              <xs:simpleContent>
                <xs:extension base='xs:string'>
                  <xs:attribute name='name' type='xs:string' use='required' />
                  <xs:attribute name='value' type='xs:string' use='optional' />
                </xs:extension>
              </xs:simpleContent>
            </xs:complexType>
          </xs:element>
          <xs:element name='list'>
            <xs:complexType>
              <xs:sequence>
                <xs:element ref='data' minOccurs='0' maxOccurs='unbounded' />
              </xs:sequence>
              <xs:attribute name='name' type='xs:string' use='required' />
            </xs:complexType>
          </xs:element>
        </xs:choice>
      </xs:sequence>
      <xs:attribute name='name' type='xs:string' use='required' />
    </xs:complexType>
  </xs:element>
</xs:schema>";

        /// <summary>
        /// Код результата работы.
        /// </summary>
        internal const string RESULT_STATUS = "F56209A4-4522-4223-98E6-F98D509AF0D0";

        /// <summary>
        /// Код результата работы.
        /// </summary>
        internal const string RESULT_NAME = "2975AD8B-7AE4-4420-8EBE-981D86D94E04";

        /// <summary>
        /// Код результата работы.
        /// </summary>
        internal const string RESULTS = "3CD077B9-E0B7-4439-89A0-C098824021C3";

        /// <summary>
        /// Код возврата.
        /// </summary>
        internal const string RETURN_CODE = "99817A7C-122C-4968-8ACB-83F95776223A";

        /// <summary>
        /// Код сжатия.
        /// </summary>
        internal const string COMPRESS_CODE = "574B4CAC-5D23-4c10-B107-923F29BF5ACE";

        /// <summary>
        /// Настройки чтения XML.
        /// </summary>
        private static XmlReaderSettings settings;

        /// <summary>
        /// Исключение при валидации XML.
        /// </summary>
        [ThreadStatic]
        private static Exception ValidatingException;

        /// <summary>
        /// Атрибуты объекта данных.
        /// </summary>
        private readonly System.Collections.Generic.IDictionary<string, object> Fields = new System.Collections.Generic.Dictionary<string, object>();

        /// <summary>
        /// Инициализирует экземпляр объекта данных.
        /// </summary>
        /// <param name="name">Имя объекта.</param>
        private DataObject(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// Настройки чтения XML.
        /// </summary>
        private static System.Xml.XmlReaderSettings Settings
        {
            get
            {
                // Built on first use and then shared by every later read. The compiled schema
                // requires a name attribute on each data, attr and list element.
                if (settings == null)
                {
                    XmlReader schemaStream = XmlReader.Create(new StringReader(XSD));
                    XmlSchemaSet schema = new XmlSchemaSet();

                    // The schema has no target namespace, so it is registered under the empty one,
                    // and only elements in no namespace validate. WriteXml never writes a
                    // namespace.
                    schema.Add(string.Empty, schemaStream);
                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    readerSettings.ValidationType = ValidationType.Schema;
                    readerSettings.Schemas = schema;
                    // With a handler attached, the validating reader reports schema errors to it
                    // instead of throwing. The read loops must therefore poll ValidatingException
                    // after every Read and raise the error themselves.
                    readerSettings.ValidationEventHandler += new ValidationEventHandler(ValidationCallBack);
                    // Shared only once complete, so another thread never reads without validation.
                    settings = readerSettings;
                }

                return settings;
            }
        }

        /// <summary>
        /// Получить xml.
        /// </summary>
        public string Xml
        {
            // Serialized anew on each access, so the result reflects the current fields.
            get { return Serialize(this); }
        }

        /// <summary>
        /// Инициализирует экземпляр объекта данных.
        /// </summary>
        private DataObject()
            : this("noname")
        {
        }

        /// <inheritdoc/>
        public XmlSchema GetSchema()
        {
            // No schema is published through IXmlSerializable. ReadXml validates against the
            // embedded XSD on its own.
            return null;
        }

        /// <inheritdoc/>
        public void ReadXml(XmlReader reader)
        {
            // Every call, including the nested ones made for child data elements, wraps the
            // incoming reader in a validating reader with the shared settings.
            reader = XmlReader.Create(reader, Settings);
            while (reader.Read())
            {
                // The error was recorded by ValidationCallBack during the previous Read. The slot
                // is cleared before throwing, so a later read on this thread does not fail on a
                // stale error.
                if (ValidatingException != null)
                {
                    var ex = ValidatingException;
                    ValidatingException = null;
                    throw new DataObjectValidatingException("Произошла ошибка при валидации xml.", ex);
                }

                // Only the first element is taken as the root. Its name becomes Name, and the loop
                // stops once its content has been read.
                if (reader.NodeType == XmlNodeType.Element)
                {
                    this.Name = reader.GetAttribute("name");
                    this.ReadDataObject(reader);
                    break;
                }
            }
        }

        /// <inheritdoc/>
        public void WriteXml(XmlWriter writer)
        {
            // Output is one data element carrying this object's name, with one child per field in
            // dictionary enumeration order: data for child objects, list for lists, attr for
            // everything else.
            writer.WriteStartElement("data");
            writer.WriteAttributeString("name", this.Name);
            foreach (var field in this.Fields)
            {
                // Тип значения атрибута DataObject
                DataObject dataObject = field.Value as DataObject;
                // A child object is written under its own Name, not under the field key. On
                // reading it is stored under that name, so a child whose Name differs from its key
                // comes back under its Name.
                if (dataObject != null)
                {
                    dataObject.WriteXml(writer);
                    continue;
                }

                // Тип значения атрибута DataObjectList
                DataObjectList list = field.Value as DataObjectList;
                if (list != null)
                {
                    // The list element takes the field key as its name; the DataObjectList's own
                    // Name is not written.
                    writer.WriteStartElement("list");
                    writer.WriteAttributeString("name", field.Key);
                    foreach (DataObject element in list)
                    {
                        element.WriteXml(writer);
                    }

                    writer.WriteEndElement();
                    continue;
                }

                // Остальные типы значений: string
                writer.WriteStartElement("attr");
                writer.WriteAttributeString("name", field.Key);
                writer.WriteString((string)field.Value);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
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
        /// Получить атрибут списка объекта данных.
        /// </summary>
        /// <param name="attr">Мнемоника атрибута.</param>
        /// <param name="list">Атрибут.</param>
        /// <returns>Если true, то атрибут установлен, false - атрибут не установлен.</returns>
        public bool TryGetList(string attr, out DataObjectList list)
        {
            // An empty key is rejected with ArgumentNullException as well, not only null; the
            // other accessors below follow the same rule.
            if (string.IsNullOrEmpty(attr))
            {
                throw new ArgumentNullException("attr");
            }

            // obj получает значение атрибута, если он существует, в противном случае значение NULL.
            object obj;
            if (this.Fields.TryGetValue(attr, out obj))
            {
                // Невозможное приведение должно вызывать исключение InvalidCastException.
                list = (DataObjectList)obj;
                return true;
            }

            list = null;
            return false;
        }

        /// <summary>
        /// Установить атрибут типа список и получить его.
        /// </summary>
        /// <param name="attr">Мнемоника атрибута.</param>
        /// <returns>Атрибут.</returns>
        public DataObjectList SetList(string attr)
        {
            // Replaces whatever the key held before, and the new list's Name equals the key.
            // ReadList relies on this after its own duplicate check.
            var items = new DataObjectList(attr);
            this.Fields[attr] = items;
            return items;
        }

        /// <summary>
        /// Получить количество атрибутов в коллекции.
        /// </summary>
        public int Count
        {
            get { return this.Fields.Count; }
        }

        /// <summary>
        /// Получить атрибут коллекции через определенный тип.
        /// </summary>
        /// <param name="key">Мнемоника атрибута.</param>
        /// <returns>Атрибут объекта.</returns>
        public object this[string key]
        {
            // Returns the raw stored value: a string, DataObject, DataObjectList or null. A
            // missing key throws KeyNotFoundException.
            get { return this.Fields[key]; }
        }

        /// <summary>
        /// Получить атрибут коллекции.
        /// </summary>
        /// <param name="attr">Мнемоника атрибута.</param>
        /// <param name="result">Искомый объект.</param>
        /// <returns>Если true, то удалось найти атрибут в объекте, false - неудалось найти.</returns>
        public bool TryGetValue(string attr, out object result)
        {
            if (string.IsNullOrEmpty(attr))
            {
                throw new ArgumentNullException("attr");
            }

            return this.Fields.TryGetValue(attr, out result);
        }

        /// <summary>
        /// Определяет находится ли атрибут в объекте.
        /// </summary>
        /// <param name="attr">Мнемоника атрибута.</param>
        /// <returns>Если true, то  атрибут найден, false - атрибут не найден.</returns>
        public bool HasAttr(string attr)
        {
            // Unlike Contains, an empty key is not rejected here and simply gives false; a null
            // key throws from the dictionary.
            return this.Fields.ContainsKey(attr);
        }

        /// <summary>
        /// Возвращает перечислитель, осуществляющий перебор элементов коллекции.
        /// </summary>
        /// <returns>Перечислитель.</returns>
        public System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<string, object>> GetEnumerator()
        {
            return this.Fields.GetEnumerator();
        }

        /// <summary>
        /// Возвращает перечислитель, осуществляющий перебор элементов коллекции.
        /// </summary>
        /// <returns>Перечислитель.</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.Fields.GetEnumerator();
        }

        /// <summary>
        /// Get a data objects value by name.
        /// </summary>
        /// <param name="attr">The ID of the value</param>
        /// <returns>DataObject data</returns>
        public DataObject GetDataObject(string attr)
        {
            return this.GetDataObject(attr, false);
        }

        /// <summary>
        /// Get a data objects value by name.
        /// </summary>
        /// <param name="attr">The ID of the value</param>
        /// <param name="nullIfNotExists">null if not exists.</param>
        /// <returns>DataObject data</returns>
        public DataObject GetDataObject(string attr, bool nullIfNotExists)
        {
            if (string.IsNullOrEmpty(attr))
            {
                throw new ArgumentNullException("attr");
            }

            // When the key is missing and nullIfNotExists is set, TryGetValue leaves obj null and
            // the method returns null below. A key that holds null also returns null, whatever the
            // flag.
            if (!this.Fields.TryGetValue(attr, out object obj) && !nullIfNotExists)
            {
                throw new System.Collections.Generic.KeyNotFoundException(U.UIFormat("Атрибут '{0}' не содержится в коллекции.", attr));
            }

            if (obj == null)
            {
                return null;
            }

            // A string or list stored under the key gives FormatException, not a cast failure.
            if (!(obj is DataObject))
            {
                throw new FormatException(U.UIFormat("Значение атрибута {0} имеет не действительный тип '{1}'", attr, obj != null ? obj.GetType().ToString() : "NULL"));
            }

            return (DataObject)obj;
        }

        /// <summary>
        /// Получить DateTime атрибут по имени.
        /// </summary>
        /// <param name="attr">Мнемоника атрибута.</param>
        /// <returns>DateTime значение в объекте.</returns>
        public DateTime GetDateTime(string attr)
        {
            if (string.IsNullOrEmpty(attr))
            {
                throw new ArgumentNullException("attr");
            }

            if (!this.Fields.TryGetValue(attr, out object obj))
            {
                throw new System.Collections.Generic.KeyNotFoundException(U.UIFormat("Атрибут '{0}' не содержится в коллекции.", attr));
            }

            // Тип значения атрибута не соответствует типу, который указан в объекте.
            if (!(obj is string))
            {
                throw new FormatException(U.UIFormat("Значение атрибута {0} имеет не действительный тип '{1}'", attr, obj != null ? obj.GetType().ToString() : "NULL"));
            }

            // SetDateTime formats with the current culture, so the value may carry a decimal
            // comma; replacing it lets the invariant parse read it. Example: "45000,5" becomes
            // "45000.5" and parses to 45000.5. NumberStyles.Float accepts no group separators.
            obj = ((string)obj).Replace(',', '.');

            // Ошибка парсинга в число.
            if (!double.TryParse((string)obj, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo, out double dObj))
            {
                throw new FormatException(U.UIFormat("Атрибут: {0}, значение: {1}. Ошибка парсинга в число c плавающей точкой.", attr, (string)obj));
            }

            // Decoded with ConvertToDate, the inverse of the ConvertToDouble call in SetDateTime.
            return U.ConvertToDate(dObj);
        }

        /// <summary>
        /// Get a value by name.
        /// </summary>
        /// <param name="attr">The ID of the value</param>
        /// <returns>String data</returns>
        public string GetString(string attr)
        {
            return this.GetString(attr, false);
        }

        /// <summary>
        /// Get a value by name.
        /// </summary>
        /// <param name="attr">The ID of the value</param>
        /// <param name="emptyStringIfNotExists">empty string if not exists.</param>
        /// <returns>String data</returns>
        public string GetString(string attr, bool emptyStringIfNotExists)
        {
            if (string.IsNullOrEmpty(attr))
            {
                throw new ArgumentNullException("attr");
            }

            if (!this.Fields.TryGetValue(attr, out object obj))
            {
                // With the flag set, a missing key gives an empty string, while a key that holds
                // null still returns null.
                if (emptyStringIfNotExists)
                {
                    return string.Empty;
                }

                throw new System.Collections.Generic.KeyNotFoundException(U.UIFormat("Атрибут '{0}' не содержится в коллекции.", attr));
            }

            // Тип значения атрибута не соответствует типу, который указан в объекте.
            if (!(obj is string || obj == null))
            {
                // obj is not null here, because null already passed the check above.
                throw new FormatException(U.UIFormat("Значение атрибута {0} имеет не действительный тип '{1}'", attr, obj.GetType().ToString()));
            }

            return (string)obj;
        }

        /// <summary>
        /// Get a Guid value by name.
        /// </summary>
        /// <param name="attr">The ID of the value</param>
        /// <returns>Guid data</returns>
        public Guid GetGuid(string attr)
        {
            if (string.IsNullOrEmpty(attr))
            {
                throw new ArgumentNullException("attr");
            }

            if (!this.Fields.TryGetValue(attr, out object obj))
            {
                throw new System.Collections.Generic.KeyNotFoundException(U.UIFormat("Атрибут '{0}' не содержится в коллекции.", attr));
            }

            if (!(obj is string))
            {
                throw new FormatException(U.UIFormat("Значение атрибута {0} имеет не действительный тип '{1}'", attr, obj != null ? obj.GetType().ToString() : "NULL"));
            }

            // The text must match U's GUID pattern; values written by SetGuid always do.
            if (!U.GuidTryParse((string)obj, out Guid result))
            {
                throw new FormatException(U.UIFormat("Атрибут: {0}, значение: {1}. Ошибка парсинга в Guid.", attr, (string)obj));
            }

            return result;
        }

        /// <summary>
        /// Get an integer value by name.
        /// </summary>
        /// <param name="attr">The ID of the value.</param>
        /// <returns>Integer data.</returns>
        public int GetInt(string attr)
        {
            if (string.IsNullOrEmpty(attr))
            {
                throw new ArgumentNullException("attr");
            }

            if (!this.Fields.TryGetValue(attr, out object obj))
            {
                throw new System.Collections.Generic.KeyNotFoundException(U.UIFormat("Атрибут '{0}' не содержится в коллекции.", attr));
            }

            // Тип значения атрибута не соответствует типу, который указан в объекте.
            if (!(obj is string))
            {
                throw new FormatException(U.UIFormat("Значение атрибута {0} имеет не действительный тип '{1}'", attr, obj != null ? obj.GetType().ToString() : "NULL"));
            }

            // Ошибка парсинга в int.
            if (!int.TryParse((string)obj, System.Globalization.NumberStyles.Integer, System.Globalization.NumberFormatInfo.InvariantInfo, out int val))
            {
                throw new FormatException(U.UIFormat("Атрибут: {0}, значение: {1}. Ошибка парсинга в целое число.", attr, (string)obj));
            }

            return val;
        }

        /// <summary>
        /// Get an array value by name.
        /// </summary>
        /// <param name="attr">The ID of the value</param>
        /// <returns>Array of data</returns>
        public DataObjectList GetList(string attr)
        {
            if (string.IsNullOrEmpty(attr))
            {
                throw new ArgumentNullException("attr");
            }

            if (!this.Fields.TryGetValue(attr, out object obj))
            {
                throw new System.Collections.Generic.KeyNotFoundException(U.UIFormat("Атрибут '{0}' не содержится в коллекции.", attr));
            }

            if (!(obj is DataObjectList))
            {
                throw new FormatException(U.UIFormat("Значение атрибута {0} имеет не действительный тип '{1}'", attr, obj != null ? obj.GetType().ToString() : "NULL"));
            }
            else
            {
                return (DataObjectList)obj;
            }
        }

        /// <summary>
        /// Determine if the data object has a member.
        /// </summary>
        /// <param name="attr">The name to look for</param>
        /// <returns>true if found, false if not</returns>
        public bool Contains(string attr)
        {
            if (string.IsNullOrEmpty(attr))
            {
                throw new ArgumentNullException("attr");
            }

            return this.Fields.ContainsKey(attr);
        }

        /// <summary>
        /// The member is null or empty.
        /// </summary>
        /// <param name="attr">The name of the member to test</param>
        /// <returns>true or false</returns>
        public bool IsNullOrEmpty(string attr)
        {
            if (string.IsNullOrEmpty(attr))
            {
                throw new ArgumentNullException("attr");
            }

            // It returns when we are sure that there is a string member and is not empty string.
            return !(this.Fields.TryGetValue(attr, out object obj) && obj != null && obj != (object)string.Empty);
        }

        /// <summary>
        /// Получить или установить буль атрибут, который указывает на необходимость сжатия объекта.
        /// </summary>
        public bool Compress
        {
            // A missing key means false. Otherwise only the value 1 means true, and a non-numeric
            // value throws FormatException from GetInt.
            get { return this.Fields.ContainsKey(COMPRESS_CODE) && this.GetInt(COMPRESS_CODE) == 1; }
            // Setting false stores "0" rather than removing the key, so the field is still
            // serialized.
            set { this.SetInt(COMPRESS_CODE, value ? 1 : 0); }
        }

        /// <summary>
        /// Remove a member from the data object.
        /// </summary>
        /// <param name="attr">The name of the member to remove</param>
        /// <returns>true if remove is succeeded, false if not</returns>
        public bool Remove(string attr)
        {
            if (string.IsNullOrEmpty(attr))
            {
                throw new ArgumentNullException("attr");
            }

            // Returns false when the key is absent.
            return this.Fields.Remove(attr);
        }

        /// <summary>
        /// Add a data object member.
        /// </summary>
        /// <param name="attr">The name of the member to make</param>
        /// <returns>The data object</returns>
        public DataObject SetDataObject(string attr)
        {
            if (string.IsNullOrEmpty(attr))
            {
                throw new ArgumentNullException("attr");
            }

            // Replaces any existing value under the key with a new empty child whose Name is the
            // key, so it round-trips under the same key.
            var dict = DataObject.GetNewInstance(attr);

            this.Fields[attr] = dict;
            return dict;
        }

        /// <summary>
        /// Add a object member using xml
        /// </summary>
        /// <param name="xml">object in xml</param>
        /// <returns>The data object</returns>
        public DataObject SetDataObjectFromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                throw new ArgumentNullException("xml");
            }

            // The parsed object is stored under its own root name, replacing any field with that
            // name. Validation failures surface as DataObjectValidatingException before anything
            // is stored.
            DataObject obj = Deserialize(xml);

            this.Fields[obj.Name] = obj;
            return obj;
        }

        /// <summary>
        /// Установить атрибут типа строка в заданное значение.
        /// </summary>
        /// <param name="attr">Мнемоника атрибута.</param>
        /// <param name="value">Устанавливаемое значение атрибута.</param>
        public void SetString(string attr, string value)
        {
            // No key check here: a null key throws from the dictionary, and a null value is stored
            // and later written as empty text.
            this.Fields[attr] = value;
        }

        /// <summary>
        /// Установить атрибут типа Guid в заданное значение.
        /// </summary>
        /// <param name="attr">Мнемоника атрибута.</param>
        /// <param name="value">Устанавливаемое значение атрибута.</param>
        public void SetGuid(string attr, Guid value)
        {
            // Guid.ToString() gives the hyphenated 36-character form, which GetGuid's pattern
            // accepts.
            this.Fields[attr] = value.ToString();
        }

        /// <summary>
        /// Установить атрибут типа целое число в заданное значение.
        /// </summary>
        /// <param name="attr">Мнемоника атрибута.</param>
        /// <param name="value">Устанавливаемое значение атрибута.</param>
        public void SetInt(string attr, int value)
        {
            // Formatted with the invariant culture, which GetInt reads it back with.
            this.Fields[attr] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Установить атрибут типа дата в заданное значение.
        /// </summary>
        /// <param name="attr">Мнемоника атрибута.</param>
        /// <param name="value">Устанавливаемое значение атрибута.</param>
        public void SetDateTime(string attr, DateTime value)
        {
            // Example: in a culture with a decimal comma this stores "45000,5", which GetDateTime
            // turns back into 45000.5.
            this.Fields[attr] = U.UIFormat("{0}", U.ConvertToDouble(value));
        }

        /// <summary>
        /// Обработка исключения при валидации XML.
        /// </summary>
        /// <param name="sender">Объект, отправивший исключение.</param>
        /// <param name="e">Отправляемое исключение.</param>
        private static void ValidationCallBack(object sender, ValidationEventArgs e)
        {
            // Only the most recent error is kept. The slot is thread-static, so each thread sees
            // the errors of its own reads.
            ValidatingException = e.Exception;
        }

        /// <summary>
        /// Получить новый экземпляр объекта данных.
        /// </summary>
        /// <param name="name">Имя объекта.</param>
        /// <returns>Экземпляр объекта данных.</returns>
        public static DataObject GetNewInstance(string name)
        {
            // The name is not checked here; SetDataObject and DataObjectList.Add reject empty
            // names before calling this.
            return new DataObject(name);
        }

        /// <summary>
        /// Сериализация объекта данных.
        /// </summary>
        /// <param name="dataObject">Сериализуемый объект.</param>
        /// <returns>Строка XML, которую представляет объект.</returns>
        public static string Serialize(DataObject dataObject)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException("dataObject");
            }

            var str = new StringBuilder();

            // The writer reports UTF-8, so the XML declaration says utf-8 instead of the utf-16 a
            // plain StringWriter would give. The result is still a .NET string.
            using (UTF8StringWriter s = new UTF8StringWriter(str))
            {
                using (XmlTextWriter xmlWriter = new XmlTextWriter(s))
                {
                    xmlWriter.Formatting = Formatting.Indented;
                    xmlWriter.Indentation = 4;

                    xmlWriter.WriteStartDocument();
                    dataObject.WriteXml(xmlWriter);
                    // WriteEndDocument closes any element left open.
                    xmlWriter.WriteEndDocument();
                }
            }

            return str.ToString();
        }

        /// <summary>
        /// Десериализация объекта данных.
        /// </summary>
        /// <param name="xml">Объект в формате XML.</param>
        /// <returns>Запись объекта.</returns>
        public static DataObject Deserialize(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                throw new ArgumentNullException("xml");
            }

            using (var stringReader = new StringReader(xml))
            {
                using (var xmlReader = new XmlTextReader(stringReader))
                {
                    // Documents with a DTD are refused with an XmlException instead of being
                    // processed.
                    xmlReader.DtdProcessing = DtdProcessing.Prohibit;
                    // The placeholder name "noname" is replaced by the root element's name
                    // attribute in ReadXml.
                    DataObject obj = new DataObject();
                    obj.ReadXml(xmlReader);
                    return obj;
                }
            }
        }

        /// <summary>
        /// Чтение объекта данных.
        /// </summary>
        /// <param name="reader">Считываемый объект.</param>
        private void ReadDataObject(XmlReader reader)
        {
            // A self-closing data element has no closing tag. Without this return the loop would
            // read on into the parent's content looking for one.
            if (reader.IsEmptyElement)
            {
                return;
            }

            while (reader.Read())
            {
                // Same validation check as in ReadXml, repeated after every Read.
                if (ValidatingException != null)
                {
                    var ex = ValidatingException;
                    ValidatingException = null;
                    throw new DataObjectValidatingException("Произошла ошибка при валидации xml.", ex);
                }

                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "attr":
                                string attrName = reader.GetAttribute("name");
                                // A value attribute wins over element text, and ReadString leaves
                                // the reader on the attr closing tag. An attr with neither gives
                                // an empty string.
                                string attrValue = reader.GetAttribute("value") ?? reader.ReadString();

                                // A repeated attr name within one data element is rejected rather
                                // than overwritten.
                                if (this.Fields.ContainsKey(attrName))
                                {
                                    throw new ArgumentException(U.UIFormat("Атрибут: {0}, значение: {1}. Повторная инициализация в объекте данных.", attrName, attrValue));
                                }

                                this.Fields[attrName] = attrValue;
                                break;
                            
                            case "list":
                                this.ReadList(reader);
                                break;
                            
                            case "data":
                                var currName = reader.GetAttribute("name");
                                DataObject dataObject = GetNewInstance(currName);
                                dataObject.ReadXml(reader);
                                // Stored under the element's name attribute, the same key WriteXml
                                // took from the child's Name.
                                this.Fields[currName] = dataObject;
                                break;
                        }

                        break;
                    
                    case XmlNodeType.EndElement:
                        // Returns on the closing data tag, leaving the reader positioned on it for
                        // the caller.
                        if (reader.Name == "data")
                        {
                            return;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Чтение списка дочерних объектов данных.
        /// </summary>
        /// <param name="reader">Считываемый объект.</param>
        private void ReadList(XmlReader reader)
        {
            var attrListName = reader.GetAttribute("name");

            // Checked before SetList, which would otherwise replace an existing field of the same
            // name.
            if (this.Fields.ContainsKey(attrListName))
            {
                throw new ArgumentException(U.UIFormat("Список: {0}. Повторная инициализация в объекте данных.", attrListName));
            }

            var items = this.SetList(attrListName);

            // A self-closing list still creates an empty list and has no closing tag to wait for.
            if (reader.IsEmptyElement)
            {
                return;
            }

            while (reader.Read())
            {
                // Same validation check as in ReadXml, repeated after every Read.
                if (ValidatingException != null)
                {
                    var ex = ValidatingException;
                    ValidatingException = null;
                    throw new DataObjectValidatingException("Произошла ошибка при валидации xml.", ex);
                }

                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == "data")
                        {
                            // The list name is no longer needed, so the variable is reused for the
                            // item name. Add rejects an empty item name with
                            // ArgumentNullException, even though the schema allows an empty name
                            // attribute.
                            attrListName = reader.GetAttribute("name");
                            items.Add(attrListName).ReadXml(reader);
                        }

                        break;
                    case XmlNodeType.EndElement:
                        // Returns on the closing list tag; the items' closing data tags are
                        // handled by their own reads.
                        if (reader.Name == "list")
                        {
                            return;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Класс записи строки в кодировке UTF-8.
        /// </summary>
        private class UTF8StringWriter : StringWriter
        {
            /// <summary>
            /// Инициализирует экземпляр класса записи строки в кодировке UTF-8.
            /// </summary>
            /// <param name="sb">Строка, в которую выполняется запись.</param>
            public UTF8StringWriter(StringBuilder sb)
                : base(sb, System.Globalization.CultureInfo.CurrentCulture)
            {
            }

            /// <summary>
            /// Задает кодировку для строки в формате "UTF-8".
            /// </summary>
            public override System.Text.Encoding Encoding
            {
                // Only the reported encoding changes, and it decides what the XML declaration
                // says.
                get { return System.Text.Encoding.UTF8; }
            }
        }
    }
}
