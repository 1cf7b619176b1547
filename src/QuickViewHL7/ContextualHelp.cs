/*
 * Supplies the HTML page for a contextual help pane that has three tables, one each for a segment,
 * a field and a component, with only one table shown at a time. Script functions inside the page
 * hide the other two tables and fill in the cells of the shown one. Views are switched by calling
 * ShowSegment, ShowField or ShowComponent with the text to display.
 */
using System;
namespace QuickViewHL7
{
    public class ContextualHelp
    {
        public ContextualHelp()
        {
        }
        /// <summary>
        /// Returns the same fixed markup on each call. The segment table is visible at first, and
        /// the field and component tables start with display:none.
        /// </summary>
        public string DefaultTemplate()
        {
            // The verbatim literal keeps the line breaks, and the markup uses only single quotes
            // because a double quote would end the string unless it were doubled. ShowField sets
            // specifications through innerHTML, so that value may carry markup. Every other value
            // goes in through innerText and shows as plain text.
            return @"
<html>
<head>
<title>Contextual Help</title>
<style>
body { margin:0;
    background-color:#e9e1b4;
}
.label { 
    font-size:8pt; font-weight:400; vertical-align:top; font-family: Verdana,Arial; 
    background-color: #e1d695;
    padding-right:10px;
    border:2px solid #bdad50;
}
.detail { 
    font-size:8pt; font-weight:800; font-family: 'Consolas','Courier New','Arial';
    background-color:#e9e1b4;
    padding-left:5px;
    padding-right:10px;
    border:2px solid #bdad50;
}
table { border-collapse:collapse; width:100%; 
    border:2px solid #bdad50;
}
</style>
</head>
<body>
<table id='TableSegment' border='1'>
<tr id='trSegment'>
	<td class='label'>Segment&nbsp;Type</td>
	<td class='detail' id='ctxSegment' width='99%'>
</tr>
</table>
<table id='TableDetail' border='1' style='display:none'>
<tr>
	<td class='label'>Field</td>
	<td class='detail' id='ctxField' style='white-space:nowrap'></td>
	<td class='label'>Name</td>
	<td class='detail' id='ctxElement' width='98%'></td>
</tr>
<tr>
	<td class='label'>Specifications</td>
	<td class='detail' colspan='3' id='ctxSpecs' width='99%'></td>
</tr>
<tr>
	<td class='label'>Notes</td>
	<td class='detail' colspan='3' id='ctxNotes'></td>	
</tr>
</table>
<table id='TableComponent' border='1' style='display:none'>
    <tr>
        <td class='label'>Component</td>
        <td class='detail' id='ctxComponent' width='99%'>
    </tr>
</table>

<script type='text/javascript'>
function ShowSegment(segName)
{
document.getElementById('TableDetail').style.display = 'none';
document.getElementById('TableComponent').style.display = 'none';
document.getElementById('TableSegment').style.display = 'block';
document.getElementById('ctxSegment').innerText = segName;
}
function ShowField(fieldName, elementName, specifications, notes)
{
document.getElementById('TableSegment').style.display = 'none';
document.getElementById('TableComponent').style.display = 'none';
document.getElementById('TableDetail').style.display = 'block';
document.getElementById('ctxField').innerText = fieldName;
document.getElementById('ctxElement').innerText = elementName;
document.getElementById('ctxSpecs').innerHTML = specifications;
document.getElementById('ctxNotes').innerText = notes;
}
function ShowComponent(component)
{
    document.getElementById('TableSegment').style.display = 'none';
    document.getElementById('TableDetail').style.display = 'none';
    document.getElementById('TableComponent').style.display = 'block';
    document.getElementById('ctxComponent').innerText = component;
}
</script>
</body>
</html>
";
        }
    }
}
