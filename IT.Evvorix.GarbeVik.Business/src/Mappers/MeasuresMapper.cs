/*
 * Converts measures between the Measure entity and MeasureJsonDto, and builds entities from JSON
 * text or from a MessagePack-decoded key/value map. Each path that builds an entity makes a string
 * measure when a string value is present and a float measure otherwise. The list overloads map
 * each element in order. Times pass through EpocHelper in both directions.
 */
using System;
using System.Collections.Generic;
using IT.Evvorix.GarbeVik.Business.Dto;
using IT.Evvorix.GarbeVik.PlatOne.Entities;
using IT.Evvorix.GarbeVik.PlatOne.Helpers;
using MsgPack;
using Newtonsoft.Json;

namespace IT.Evvorix.GarbeVik.Business.Mappers
{
    public static class MeasuresMapper
    {
        public static IList<Measure> CreateEntity(IList<MeasureJsonDto> measures)
        {
            // Only the list itself is checked; a null element fails later, in the single-item
            // overload.
            if (measures == null)
            {
                throw new ArgumentNullException();
            }

            var list = new List<Measure>();
            foreach (var dto in measures)
            {
                list.Add(CreateEntity(dto));
            }

            return list;
        }

        public static Measure CreateEntity(MeasureJsonDto measure)
        {
            if (measure == null)
            {
                throw new ArgumentNullException();
            }

            var id = measure.Id;
            var timestamp = EpocHelper.FromUnixEpocMillis(measure.Time);

            // Any non-null StrValue, even an empty one, wins over FloatValue, so a DTO that
            // carries both becomes a string measure.
            if (measure.StrValue != null)
            {
                return new Measure(id, timestamp, measure.StrValue);    
            }

            return new Measure(id, timestamp, measure.FloatValue);
        }

        public static IList<MeasureJsonDto> CreateDto(IList<Measure> entityList)
        {
            var list = new List<MeasureJsonDto>();
            foreach (var entity in entityList)
            {
                var dto = CreateDto(entity);
                list.Add(dto);
            }

            return list;
        }

        public static MeasureJsonDto CreateDto(Measure entity)
        {
            var dto = new MeasureJsonDto();
            // Strings go to StrValue; any other value is unboxed as float into FloatValue, and the
            // unused DTO field keeps its default.
            if (entity.Value is string)
            {
                dto.StrValue = entity.Value.ToString();
            }
            else
            {
                dto.FloatValue = (float) entity.Value;
            }

            dto.Id = entity.Id;
            dto.Time = EpocHelper.ToUnixEpocMillis(entity.Time);
            return dto;
        }

        public static Measure CreateEntity(string json)
        {
            // A JSON text of null deserializes to null, which the DTO overload rejects with
            // ArgumentNullException.
            return CreateEntity(JsonConvert.DeserializeObject<MeasureJsonDto>(json));
        }

        public static Measure CreateEntity(Dictionary<string, object> measureDict)
        {
            if (measureDict == null)
            {
                throw new ArgumentNullException();
            }

            // Keys missing from the map keep these defaults; for example, a map with only "i" and
            // "v" yields a measure timed at DateTime.MinValue.
            var time = DateTime.MinValue;
            var measureId = 0;
            var value = 0.0f;
            string strValue = null;
            
            foreach (var key in measureDict.Keys)
            {
                // Every value must be a MessagePackObject; keys other than the four below are read
                // but ignored.
                var val = (MessagePackObject)measureDict[key];
                switch (key)
                {
                    case "i":
                        measureId = val.AsInt32();
                        break;

                    case "t":
                        time = EpocHelper.FromUnixEpocMillis(val.AsInt64());
                        break;

                    case "v":
                        value = val.AsSingle();
                        break;

                    case "s":
                        strValue = val.AsString();
                        break;
                }
            }

            // As on the DTO path, an "s" entry makes a string measure even when "v" was also sent.
            if (strValue != null)
            {
                return new Measure(measureId, time, strValue);
            }

            return new Measure(measureId, time, value);
        }
    }
}
