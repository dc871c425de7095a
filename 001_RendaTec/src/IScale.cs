using System;
using System.IO;

namespace RendaTec
{

    /// <summary>
    /// Состояние весов
    /// </summary>
    public enum StableState
    {
        Unknown,
        Stable,
        Unstable,
        /// <summary>
        /// Overload is a state that a driver may report in addition to stable and unstable.
        /// </summary>
        Overload
    }

    public enum WeightType
    {
        Unknown,
        Net,
        Gross
    }

    public enum WeightUnit
    {
        Unknown,
        kg,
        g,
        lb,
        oz,
        mg,
        ct,
        t
    }

    /// <summary>
    /// Сервис для работы с весами.
    /// </summary>
    public interface IScale
    {

        /// <summary>
        /// Получить результат последнего взвешивания
        /// </summary>
        WeightInfo GetWeightInfo();

        /// <summary>
        /// Имя, которое будет предлагаться в качестве типа весов
        /// </summary>
        string GetFriendlyName();


        /// <summary>
        /// Passing null stops reading and clears the last result. Passing a stream restarts reading
        /// on that stream.
        /// </summary>
        void SetStream(Stream stream);

        /// <summary>
        /// The Id must stay the same for each driver type, so that a stored choice of driver can
        /// find it again.
        /// </summary>
        Guid Id { get; }
    }

}
