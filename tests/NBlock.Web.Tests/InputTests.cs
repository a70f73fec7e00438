/*
 * Checks the text, list, check box, radio and marker helpers on the /Home/Show/Inputs and
 * /Home/Show/Markers pages. Each helper's output sits between its own marker tags and is cut out
 * with Part. Part is public and static because the other test classes use it to slice their pages
 * the same way.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace NBlock.Web.Tests
{
    [Collection("Site")]
    public class InputTests
    {
        private readonly Site _Site;
        public InputTests(Site site) { _Site = site; }

        /// <summary>The markup between &lt;tag&gt; and &lt;/tag&gt; in the page.</summary>
        public static string Part(string body, string tag)
        {
            // The lazy .*? stops at the first closing tag, and Singleline lets the match span line
            // breaks. When the tag is absent the match fails and the result is an empty string.
            return Regex.Match(body, "<" + tag + ">(.*?)</" + tag + ">", RegexOptions.Singleline).Groups[1].Value;
        }

        [Fact]
        public void Text_input_helpers_render_label_and_control_in_a_paragraph()
        {
            string body = _Site.Get("/Home/Show/Inputs").Body;
            Assert.Equal("<p><label for=\"Nick\">昵称</label><input class=\"textInput\" id=\"Nick\" name=\"Nick\" type=\"text\" value=\"nick\" /></p>", Part(body, "i1"));
            Assert.Contains("<label for=\"Name\">姓名</label><input class=\"wide textInput\" id=\"Name\" name=\"Name\" type=\"text\" value=\"Tom1\" />", Part(body, "i2"));
            // i3 is a read-only input with a clickable image that calls pick().
            Assert.Contains("readonly=\"true\"", Part(body, "i3"));
            Assert.Contains("<img align=\"middle\" class=\"red buttonedit\" onclick=\"pick()\"", Part(body, "i3"));
            Assert.Contains("<input class=\"textInput\" id=\"Password\" name=\"Password\" type=\"password\" />", Part(body, "i4"));
            Assert.Contains("<label for=\"Pin\">密码</label><input class=\"textInput\" id=\"Pin\" name=\"Pin\" type=\"password\" />", Part(body, "i5"));
            Assert.StartsWith("<p class=\"nowrap\"><label for=\"Hobbies\">Hobbies</label><textarea class=\"longtextInput\" cols=\"20\" id=\"Hobbies\" name=\"Hobbies\" rows=\"4\">", Part(body, "i6"));
            // The lookup renders a visible input named dwz.org.Name, a hidden org.id, and a link
            // to the lookup page, all sharing lookupgroup org.
            Assert.Contains("id=\"Name\" lookupgroup=\"org\" class=\"required\" name=\"dwz.org.Name\" style=\"width:200px\"", Part(body, "i7"));
            Assert.Contains("<input id=\"org_id\" name=\"org.id\" type=\"hidden\" value=\"\" /><a class=\"btnLook\" href=\"/Org/Lookup\" lookupgroup=\"org\">查找带回</a>", Part(body, "i7"));
            // The date input shows the model value formatted as yyyy-MM-dd.
            Assert.Contains("class=\"textInput formatdate\" id=\"Birthday\" name=\"Birthday\" type=\"text\" value=\"1990-05-17\"", Part(body, "i8"));
            // i9 renders only an empty paragraph.
            Assert.Equal("<p></p>", Part(body, "i9"));
        }

        [Fact]
        public void List_helpers_offer_enum_items_and_preselect_the_model_value()
        {
            string body = _Site.Get("/Home/Show/Inputs").Body;
            // l1 has no empty first option and selects Female from the model.
            Assert.Contains("<select id=\"Gender\" name=\"Gender\"><option value=\"Male\">男</option>\n<option selected=\"selected\" value=\"Female\">女</option>", Part(body, "l1").Replace("\r", ""));
            Assert.Contains("<option value=\"\">&lt;请选择&gt;</option>\n<option value=\"Male\">男</option>\n<option value=\"Female\">女</option>", Part(body, "l2").Replace("\r", ""));
            // l3 has both the placeholder option and the preselected model value.
            Assert.Contains("<option value=\"\">&lt;请选择&gt;</option>", Part(body, "l3"));
            Assert.Contains("<option selected=\"selected\" value=\"Female\">女</option>", Part(body, "l3"));
            Assert.Contains("<select id=\"Choice\" name=\"Choice\"><option value=\"\">&lt;请选择&gt;</option>", Part(body, "l4"));
            Assert.Contains("<option value=\"Sports\">Sports</option>", Part(body, "l4"));
        }

        [Fact]
        public void Check_box_and_radio_lists_are_preticked_from_the_comma_separated_model_value()
        {
            string body = _Site.Get("/Home/Show/Inputs").Body;
            // The model value lists Reading and Sports separated by commas, so only those two
            // boxes are checked; Sports keeps its name as the text.
            Assert.Equal("<p><label for=\"Hobbies\">Hobbies</label>"
                + "<label class=\"CheckBox\"><input checked=\"checked\" name=\"Hobbies\" type=\"checkbox\" value=\"Reading\"></input>阅读</label>"
                + "<label class=\"CheckBox\"><input name=\"Hobbies\" type=\"checkbox\" value=\"Music\"></input>音乐</label>"
                + "<label class=\"CheckBox\"><input checked=\"checked\" name=\"Hobbies\" type=\"checkbox\" value=\"Sports\"></input>Sports</label></p>", Part(body, "l5"));
            Assert.Contains("<input name=\"Gender\" type=\"radio\" value=\"Male\"></input>男</label><label class=\"CheckBox\"><input checked=\"checked\" name=\"Gender\" type=\"radio\" value=\"Female\"></input>女", Part(body, "l6"));
            // l6 offers no clear choice, while l7 puts a clear radio with an empty value before
            // the items.
            Assert.DoesNotContain("清空", Part(body, "l6"));
            Assert.Contains("<input name=\"Hobbies\" type=\"radio\" value=\"\"></input>清空</label><label class=\"CheckBox\"><input checked=\"checked\" name=\"Hobbies\" type=\"radio\" value=\"Reading\">", Part(body, "l7"));
        }

        [Fact]
        public void Markers_edit_the_rendered_control()
        {
            string body = _Site.Get("/Home/Show/Markers").Body;
            // The required marker adds the required class and a star span after the input.
            Assert.Equal("<p><label for=\"Name\">名字</label><input class=\"textInput required\" id=\"Name\" name=\"Name\" type=\"text\" value=\"Tom1\" /><span class=\"xeasy-formItemMust\">*</span></p>", Part(body, "m1"));
            // Several validation markers add their classes in the order they were applied.
            Assert.Contains("class=\"textInput phone email digits number alphanumeric lettersonly url\"", Part(body, "m2"));
            Assert.Contains("id=\"Ro\" readonly=\"true\" name=\"Ro\"", Part(body, "m3"));
            // m4 and m9 must carry no readonly or disabled attribute, unlike m3 and m5.
            Assert.DoesNotContain("readonly", Part(body, "m4"));
            Assert.Contains("id=\"Off\" disabled=\"true\" name=\"Off\"", Part(body, "m5"));
            Assert.DoesNotContain("disabled", Part(body, "m9"));
            Assert.Contains("alt=\"说明\" maxlength=\"10\" minlength=\"2\" equalto=\"#Other\" min=\"1\" max=\"9\" remote=\"/Check\" ajaxTodo=\"/Todo\" callback=\"done\" compareDate=\"#Start\" name=\"Attr\"", Part(body, "m6"));
            Assert.StartsWith("<p style=\"width: 760px\">", Part(body, "m7"));
            // m8 renders a long text input with no label.
            Assert.Equal("<p class=\"nowrap\"><input class=\"textInput longtextInput\" id=\"Long\" name=\"Long\" type=\"text\" value=\"\" /></p>", Part(body, "m8"));
        }
    }
}
